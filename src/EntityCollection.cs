/*
 * List wrapper that prunes null entries and entities whose IsAlive is false, doing so in Check
 * rather than when liveness changes. Count, Contains, CopyTo, Remove, enumeration, the collection
 * constructor, AddRange and the indexer setter call Check first; Add, Clear, the indexer getter,
 * UncheckedCount and the list conversions do not. Dead entries may therefore sit in the list until
 * the next checked call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class EntityCollection<T> : ICollection<T> where T : EntityInterface
{
    private List<T> _wrapped;

    #region Constructors

    public EntityCollection()
    {
        _wrapped = new List<T>();
    }

    public EntityCollection( int expectedCount )
    {
        _wrapped = new List<T>( expectedCount );
    }

    public EntityCollection( IEnumerable<T> collection )
    {
        _wrapped = new List<T>( collection );
        Check();
    }

    #endregion

    #region Public Accessors

    public T this[ int index ]
    {
        get
        {
            // Unchecked: an index may point at an entry Check would remove, and any checked call
            // can shift later indexes down.
            return _wrapped[index];
        }
        set
        {
            _wrapped[index] = value;
            // Check runs after the store, so a dead or null value assigned here is removed again
            // at once and the items after it shift down.
            Check();

        }
    }

    #endregion

    #region Checking

    /// <summary>
    /// Removes any null or dead entities from the list
    /// </summary>
    public void Check()
    {
        for( int i = 0; i < _wrapped.Count; ++i )
        {
            if( _wrapped[i] != null && _wrapped[i].IsAlive == true )
            {
                continue;
            }

            // Stepping i back after RemoveAt rechecks the item that slid into this slot; for
            // [alive, dead, dead, alive] both dead entries go and two remain.
            _wrapped.RemoveAt( i );
            --i;
        }
    }

    public int UncheckedCount
    {
        get { return _wrapped.Count; }
    }

    #endregion

    #region Add

    public int Count
    {
        get
        {
            // Reading Count has a side effect: it prunes the list first.
            Check();
            return UncheckedCount;
        }
    }

    /// <summary>
    /// Add a range of items that even contains dead ones
    /// </summary>
    public void AddRange( IEnumerable<T> range )
    {
        _wrapped.AddRange( range );
        Check();
    }

    #endregion

    #region Direct Exposure

    public bool IsReadOnly
    {
        get { return ( ( ICollection<T> )_wrapped ).IsReadOnly; }
    }

    public void Add( T item )
    {
        ( ( ICollection<T> )_wrapped ).Add( item );
    }

    public void Clear()
    {
        ( ( ICollection<T> )_wrapped ).Clear();
    }

    public bool Contains( T item )
    {
        Check();
        return ( ( ICollection<T> )_wrapped ).Contains( item );
    }

    public void CopyTo( T[] array, int arrayIndex )
    {
        Check();
        ( ( ICollection<T> )_wrapped ).CopyTo( array, arrayIndex );
    }

    public IEnumerator<T> GetEnumerator()
    {
        Check();
        return ( ( IEnumerable<T> )_wrapped ).GetEnumerator();
    }

    public bool Remove( T item )
    {
        Check();
        return ( ( ICollection<T> )_wrapped ).Remove( item );
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        Check();
        return ( ( IEnumerable<T> )_wrapped ).GetEnumerator();
    }

    #endregion

    #region List Conversions

    /// <summary>
    /// Creates a new List instance
    /// </summary>
    public List<T> ToList()
    {
        return new List<T>( _wrapped );
    }

    /// <summary>
    /// Copies the items into the given list
    /// </summary>
    public void ToList( List<T> storeTo )
    {
        storeTo.Clear();
        storeTo.AddRange( _wrapped );
    }

    /// <summary>
    /// Direct reference to inernal list NOT CHECKED (might contain dead entities)
    /// </summary>
    public List<T> Direct()
    {
        return _wrapped;
    }

    #endregion
}
