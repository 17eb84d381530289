/*
 * Scrolls texture offsets on a private copy of the mesh renderer's shared material, so other
 * renderers using the original material stay unchanged. Start copies and assigns the material,
 * then reads each entry's starting offset. Each Update writes the offsets and then advances them
 * by Speed times frame time times SpeedScale. The copy is destroyed with the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaterialPan : MonoBehaviour
{
    public MeshRenderer MeshRendererSource;
    public Material MaterialDuplicate;
    public float SpeedScale = 1f;
    public List<PanData> PanDataList = new List<PanData>();

    
    
   
    private void Start()
    {
        MaterialDuplicate = new Material(MeshRendererSource.sharedMaterial);
        MeshRendererSource.sharedMaterial = MaterialDuplicate;
        CacheData();
    }

    private void OnDestroy()
    {
        if (MaterialDuplicate)
        {
            Destroy(MaterialDuplicate);
            MaterialDuplicate = null;
        }
    }

    private void CacheData()
    {
        for (int i = 0; i < PanDataList.Count; i++)
        {
            PanData panData = PanDataList[i];
            // PanData is a class, so writing through the local variable updates the list entry.
            panData.Offset = MaterialDuplicate.GetTextureOffset(panData.ParamName);
        }
    }
    
    private void UpdateData()
    {
        for (int i = 0; i < PanDataList.Count; i++)
        {
            PanData panData = PanDataList[i];
            // Offsets are written before they advance, so the material shows the value from the
            // previous step.
            MaterialDuplicate.SetTextureOffset(panData.ParamName, panData.Offset);
            panData.Offset += panData.Speed * Time.deltaTime * SpeedScale;
        }
    }
    
    private void Update()
    {
        UpdateData();
    }
    
    [Serializable]
    public class PanData
    {
        public string ParamName;
        public Vector2 Offset;
        public Vector2 Speed;
    }
}
