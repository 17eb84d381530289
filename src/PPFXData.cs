/*
 * Serializable holder for a post-processing profile. It applies the profile to a camera's
 * PostProcessingBehaviour and exposes a gamma value kept in the alpha of the log colour wheel's
 * power colour.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

[System.Serializable]
public class PPFXData
{
	public PostProcessingProfile MainCameraProfile;
	
	public void SetupMainCamera(Camera camera)
	{
		PostProcessingBehaviour ppBehaviour = camera.GetComponent<PostProcessingBehaviour>();
		
		if (ppBehaviour == null)
		{
			Debug.LogError("No PostProcessingBehaviour component found on camera " + camera.name, camera);
			return;
		}
		
		ppBehaviour.profile = MainCameraProfile;
	}
	
	public float Gamma
	{
        get
		{
                ColorGradingModel.Settings settings;
                settings = this.MainCameraProfile.colorGrading.settings;
                return settings.colorWheels.log.power.a;
		}
        set
        {
                // The settings and the colour are copied as values, so each edited copy is written
                // back in turn for the change to reach the profile.
                ColorGradingModel.Settings settings = this.MainCameraProfile.colorGrading.settings;
                Color power = settings.colorWheels.log.power;
                power.a = value;
                settings.colorWheels.log.power = power;
                this.MainCameraProfile.colorGrading.settings = settings;
        }
	}
}
