/*
 * Gives the attached SpriteRenderer a random sprite from a named theme. It can also set sorting
 * layer and order and a random alpha, then rebuild a linked collider. Apply runs from OnEnable or
 * from the interface's OnSetup, each behind its own flag. OnEnable additionally needs play mode or
 * ExecuteInEditTime, because the component also runs in the editor.
 */
using UnityEngine;

using Belvaren.Data;
using Belvaren.Data.SpriteTheme;

[ExecuteInEditMode]
[RequireComponent( typeof( SpriteRenderer))]
public class SpriteThemeGenerationData : MonoBehaviour, IInterfaceInitializable
{
    protected SpriteRenderer _mySpriteRenderer;
    public SpriteRenderer MySpriteRenderer
    {
        get
        {
            if( _mySpriteRenderer == null)
                _mySpriteRenderer = GetComponent< SpriteRenderer>();
            return _mySpriteRenderer;
        }
    }

    [Header( "Sprite Renderer")]
	public bool UseSortingLayerProperties;
	public int SortingOrder = 1;
	/// <summary>
	/// Used as an index into SortingLayer.layers; Apply converts it to that layer's actual id.
	/// </summary>
	public int SortingLayerID;
    
    [Header( "Color")]
    public bool UseRandomAlpha;
    public Vector2 RandomAlphaRange = new Vector2( 0.5f, 1f);
    
    [Header( "Sprite Source")]
	public string SpriteThemeID = "Default";

	[Header( "Application")]
	public bool ApplyOnEnable = true;
    
    [Header( "Optional Collider Rebuild - works only if slotted edit-time")]
	public ColliderRebuild ColliderRebuild;

	public bool ApplyOnSetup;
	public bool ExecuteInEditTime;
	public bool CanExecute
	{ get { return Application.isPlaying || ExecuteInEditTime; } }

	void OnEnable()
	{
		if( ApplyOnEnable && CanExecute)
            Apply();
	}

	public void Apply()
	{
	    if( UseSortingLayerProperties)
        {
            MySpriteRenderer.sortingOrder = SortingOrder;
            MySpriteRenderer.sortingLayerID = SortingLayer.layers[ SortingLayerID].id;
        }
		// If the theme is missing, an error is logged but the alpha and collider steps still run.
		var spriteThemeData = SpriteThemeDataManager.Instance.GetThemeDataByID( SpriteThemeID);
		if( spriteThemeData != null)
		{
			// The int overload of Random.Range excludes its upper bound, so any entry can be
			// picked. An empty list gives index 0, which is out of range.
			int randomIndex = Random.Range( 0, spriteThemeData.SpriteIDPairList.Count);
            Sprite spriteCache = spriteThemeData.SpriteIDPairList[ randomIndex].Sprite;
			MySpriteRenderer.sprite = spriteCache;
		}
		else
			Debug.LogError( "Theme id not found: \"" + SpriteThemeID + "\" on game object " + gameObject.name, gameObject);

        if( UseRandomAlpha)
        {
            var color = MySpriteRenderer.color;
            color.a = RandomAlphaRange.Random();
            MySpriteRenderer.color = color;
        }
        // The collider is rebuilt last so that it matches the newly assigned sprite.
        if( ColliderRebuild)
            ColliderRebuild.Rebuild();
    }
    
    //--- interface methods
    public void Cache( TargetInterface ownerInterface){}
	/// <summary>
	/// Applies only when ApplyOnSetup is set; unlike OnEnable, it does not check CanExecute.
	/// </summary>
	public void OnSetup () 
	{
		if( ApplyOnSetup)
			Apply();
	}
	public void OnStart () {}
	public void OnStop () {}
	public void OnReset () {}
	//--- interface methods
}
