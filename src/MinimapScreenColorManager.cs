using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MinimapScreenColorManager : MonoBehaviour
{
	[Header("Edit-Time Setup - nullifya after edit!")]
    public GalaxyBiomeUIData TestGalaxyBiomeUIData;
    public List<Image> ImagesToColor = new List<Image>();
    public List<Image> ImagesToSetSprite = new List<Image>();
    public List<GeneratorAbstract> GeneratorsToClearAndReset = new List<GeneratorAbstract>();

	[Header("DO NOT EDIT")]
	public string LastBiomeIDSetup = string.Empty;
    
    public void SetupToBiomeID(string biomeID)
    {
        if (biomeID != LastBiomeIDSetup)
        {
            LastBiomeIDSetup = biomeID;

            GalaxyBiomeUIData uiData = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.UIData;
            SetupColors(uiData);
            SetupSprites(uiData);

            ResetGenerators();
        }
    }

    void ResetGenerators()
    {
        for (int i = 0; i < GeneratorsToClearAndReset.Count; i++)
        {
            GeneratorAbstract generator = GeneratorsToClearAndReset[i];
            generator.ResetGeneratedOnce();
            generator.DestroyChildObjectsRuntime();
            generator.Generate();
        }
    }

    public void SetupDataFromTestGalaxyBiomeUIData(bool setupColors, bool setupImages)
    {
        if (TestGalaxyBiomeUIData != null)
        {
            if (setupColors)
            {
                SetupColors(TestGalaxyBiomeUIData);
            }
            if (setupImages)
            {
                SetupSprites(TestGalaxyBiomeUIData);
            }
        }
        else
        {
            Debug.LogWarning("TestGalaxyBiomeUIData is null!", gameObject);
        }
    }

    public void CacheData(bool cacheColors, bool cacheImages)
    {
        if (TestGalaxyBiomeUIData != null)
        {
            if (cacheColors)
            {
                if (TestGalaxyBiomeUIData.HubBackgroundColors != null)
                {
                    TestGalaxyBiomeUIData.HubBackgroundColors.Clear();
                }
                else
                {
                    TestGalaxyBiomeUIData.HubBackgroundColors = new List<Color>();
                }

                for (int i = 0; i < ImagesToColor.Count; i++)
                {
                    if (ImagesToColor[i] != null)
                    {
                        TestGalaxyBiomeUIData.HubBackgroundColors.Add(ImagesToColor[i].color);
                    }
                    else
                    {
                        Debug.LogError("ImagesToColor [ " + i + " ] is null");
                    }
                }
            }

            if (cacheImages)
            {
                if (TestGalaxyBiomeUIData.UISprites != null)
                {
                    TestGalaxyBiomeUIData.UISprites.Clear();
                }
                else
                {
                    TestGalaxyBiomeUIData.UISprites = new List<Sprite>();
                }

                for (int i = 0; i < ImagesToSetSprite.Count; i++)
                {
                    TestGalaxyBiomeUIData.UISprites.Add(ImagesToSetSprite[i].sprite);
                }
            }
        }
        else
        {
            Debug.LogWarning("TestGalaxyBiomeUIData is null!", gameObject);
        }
    }

	
    public void SetupColors(GalaxyBiomeUIData uiData)
    {
        int imagesCount = ImagesToColor.Count;
        int dataCount = uiData.HubBackgroundColors.Count;

        int iterCount = Mathf.Min(imagesCount, dataCount);
        for (int i = 0; i < iterCount; i++)
        {
            if (ImagesToColor[i] == null)
            {
                Debug.LogError("Images to color[ " + i + " ] is null");
            }
            else
            {
                ImagesToColor[i].color = uiData.HubBackgroundColors[i];
            }
        }

        if (imagesCount != dataCount)
        {
            Debug.LogWarning("Images count (" + imagesCount + ") != color count (" + dataCount + ")", gameObject);
        }
    }
    public void SetupSprites(GalaxyBiomeUIData uiData)
    {
        int imagesCount = ImagesToSetSprite.Count;
        int dataCount = uiData.UISprites.Count;
        int iterCount = Mathf.Min(imagesCount, dataCount);

        for (int i = 0; i < iterCount; i++)
        {
            ImagesToSetSprite[i].sprite = uiData.UISprites[i];
        }

        if (imagesCount != dataCount)
        {
            Debug.LogWarning("Images count (" + imagesCount + ") != sprite count (" + dataCount + ")", gameObject);
        }
    }
}
