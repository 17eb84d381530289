using UnityEngine;
using System.Xml.Serialization;

#region Editor

#if UNITY_EDITOR
using UnityEditor;

[CustomEditor( typeof( CinematicData ) )]
public class CinematicDataEditor : Editor
{

    public override void OnInspectorGUI()
    {
        DrawDefaultInspector();

        var selectedT = (CinematicData)target;

        if (GUILayout.Button("Play"))
        {
            if (Application.isPlaying)
            {
                selectedT.Play();
            }
        }

    }
}

#endif

#endregion

[CreateAssetMenu(menuName = "Data/Cinematic/Cinematic Data", fileName = "CinematicData")]
public class CinematicData : ScriptableObject
{
    [Header("Edit-Time")]
    public string MoviePath;
    public float MovieDuration;
    public SubtitleData SubtitleData;
    public AudioClipPlayData ACPD;
    
    
    public bool IsSkippable = true;


    public void Play()
    {
        GameLogic.Instance.GetState<GameStateCinematic>().ShowCinematic(this);
    }
}
