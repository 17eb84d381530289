// Stand-in for Unity's Post-processing Stack v1 (UnityEngine.PostProcessing): a camera's
// PostProcessingBehaviour names a profile whose colour grading settings are kept; nothing is drawn.
using System;

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public ColorGradingModel colorGrading = new ColorGradingModel();
    }

    [Serializable]
    public class ColorGradingModel
    {
        [Serializable]
        public struct LogWheelsSettings
        {
            /// <summary>
            /// Only power is kept in this stub, while the package's log wheels also carry slope and
            /// offset colours.
            /// </summary>
            public Color power;
        }

        [Serializable]
        public struct ColorWheelsSettings
        {
            public LogWheelsSettings log;
        }

        [Serializable]
        public struct Settings
        {
            public ColorWheelsSettings colorWheels;
        }

        [SerializeField] private bool m_Enabled;
        [SerializeField] private Settings m_Settings;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    }
}
