/*
 * Writes Message to the Unity console at the chosen severity. Either this object or the triggering
 * object is attached as the log's context.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Belvaren.Systems.TriggerEffect
{
    public class DebugLogEffect : AbstractEffect
    {
        public LogType LogType = LogType.Log;
        public string Message = "Message";
        public bool UseSelfAsTriggeredObject = true;

        public override void Trigger(GameObject go)
        {
            // The context object is the one highlighted when the console entry is selected.
            GameObject targetGO = UseSelfAsTriggeredObject ? this.gameObject : go;
            switch (LogType)
            {
                case LogType.Log:
                    Debug.Log(Message, targetGO);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(Message, targetGO);
                    break;
                case LogType.Error:
                    Debug.LogError(Message, targetGO);
                    break;
                // Assert and Exception fall back to a plain log.
                default:
                    Debug.Log(Message, targetGO);
                    break;
            }
        }
    }
}
