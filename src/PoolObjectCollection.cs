/*
 * List wrapper like EntityCollection, except that an entry counts as live only when it is non-null
 * and its GameObject is active in the hierarchy. Pruning happens in Check, which Count, Contains,
 * CopyTo, Remove, enumeration, the collection constructor, AddRange and the indexer setter call
 * first; the getter, UncheckedCount, Clear and the list conversions do not. Add differs by
 * refusing inactive items outright.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class PoolObjectCollection<T> : ICollection<T> where T : Component
{
    private List<T> _wrapped;

    #region Constructors

    public PoolObjectCollection()
    {
        _wrapped = new List<T>();
    }

    public PoolObjectCollection( int expectedCount )
    {
        _wrapped = new List<T>( expectedCount );
    }

    public PoolObjectCollection( IEnumerable<T> collection )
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
            // Unchecked: may return an item deactivated since the last Check.
            return _wrapped[index];
        }
        set
        {
            _wrapped[index] = value;
            Check();

        }
    }

    #endregion

    #region Checking

    /// <summary>
    /// Removes any null or inactive objects from the list
    /// </summary>
    public void Check()
    {
        for( int i = 0; i < _wrapped.Count; ++i )
        {
            // Deactivating an object, not only destroying it, drops it from the collection at the
            // next checked call; reactivating it later does not bring it back.
            if( _wrapped[i] != null && _wrapped[i].gameObject.activeInHierarchy == true )
            {
                continue;
            }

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
        // Inactive items are skipped without notice, so Add can leave Count unchanged; an item
        // deactivated after adding is kept until Check runs.
        if( item.gameObject.activeInHierarchy == false )
        {
            return;
        }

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
        // Pruning comes before the enumerator is created; a checked call made during the loop that
        // removes an entry changes the list and invalidates this enumerator.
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
