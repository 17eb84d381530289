/*
 * Contract for objects reacting as bullets enter, stay and exit; only entry passes the contact
 * point.
 */
using UnityEngine;

public interface IBulletAffector {

	void OnBulletEnter(AbstractBullet enteringBullet, Vector2 enterPoint);
	void OnBulletExit(AbstractBullet exitingBullet);

	void OnBulletStay(AbstractBullet stayingBullet);

	bool IsActive();
}
