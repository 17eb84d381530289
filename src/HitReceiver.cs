/*
 * Plays a hit sound at the bullet's position. MaterialTypeDataManager picks the clip from this
 * object's material ID and from whether the bullet belongs to the player, and nothing plays when
 * it returns no data.
 */
using UnityEngine;

public class HitReceiver : MonoBehaviour
{
    public MaterialID MaterialID = new MaterialID() { ID = "Metal" };

    public void ReceiveHit(AbstractBullet bulletBehaviour)
    {
        AudioClipPlayData desiredData = MaterialTypeDataManager.Instance.GetAudioClipPlayDataForMaterialID((string)this.MaterialID, bulletBehaviour.IsPlayerBullet);
        if (desiredData != null)
        {
            desiredData.PlayClip(bulletBehaviour.Position);
        }
    }
}
