/*
 * Keeps a set of sockets in step with the keys held by the parent portal. On enable it can build
 * the sockets in a ring around itself, locks them all, then unlocks the first N for keys already
 * slotted, and listens for more keys. Socket i stands for key i, so unlocking always runs from
 * index 0 upward.
 */
using UnityEngine;
using Utilities;

namespace Belvaren.Systems
{
	public class GalaxyPortalSocketManager : MonoBehaviour
	{
		public PortalBehaviour Portal;
		public GalaxyPortalSocket[] Sockets;

		// Initialization stuff
		[Header("Instantiation")]
		public bool SpawnSockets;
		public GameObject SocketPrefab;
		public float Radius = 10;
		public float InitialAngle;
		/// <summary>
		/// For even counts (except 6), offset the initial angle by half the angle between sockets
		/// </summary>
		public bool OverrideInitialAngleHalfOffsetByCountIfMod2 = true;
		
		/// <summary>
		/// For 5, 7, and 9
		/// </summary>
		public bool OverrideInitialAngleOffsetIfNotMod2 = true;
		public float AngleOffsetIfNotMod2 = -90;

		public bool RotateSocketsToCenter = true;
		public float RotateSocketsAngleOffset;

		bool _spawned = false;

		void Reset()
		{
			Portal = GetComponentInParent<PortalBehaviour>();
		}

		void OnEnable()
		{
			if(SpawnSockets && !_spawned)
			{
				// The flag is set before building, so a later re-enable reuses the first ring
				// instead of adding another.
				_spawned = true;
				SpawnSocketsFromPrefab();
			}

			if(Portal)
			{
				Portal.Events.OnPortalKeyAdded.AddListener(OnPortalKeyAdded);
			}
			// Relocking everything first makes a re-enable show only the portal's current slotted
			// count.
			SetLocked(Sockets.Length, true);
			if(Portal && Portal.SlottedKeysCount > 0)
			{
				SetLocked(Portal.SlottedKeysCount, false);
			}
		}

		private void SpawnSocketsFromPrefab()
		{
			if(Portal)
			{
				var totalCount = Portal.KeyCountRequired;
				// This replaces any sockets set in the inspector, one per required key; without a
				// portal no sockets are built.
				Sockets = new GalaxyPortalSocket[totalCount];
				var myTransform = this.transform;
				for(int i = 0; i < totalCount; i++)
				{
					Vector3 offset = GetRadialPosition(i, totalCount);
					var pos = myTransform.position + offset;
					var rotation = Quaternion.identity;
					if(RotateSocketsToCenter)
					{
						rotation = Quaternion.Euler(0,0,offset.ToAngleDegrees()) 
							* Quaternion.Euler(0,0,RotateSocketsAngleOffset);
					}

					var socket = Instantiate(SocketPrefab, pos, rotation, myTransform);
					Sockets[i] = socket.GetComponent<GalaxyPortalSocket>();
				}
			}
		}

		Vector3 GetRadialPosition(int index, int count)
		{
			float angleOffset = InitialAngle;
			if(OverrideInitialAngleHalfOffsetByCountIfMod2 && count % 2 == 0)
			{
				if(count != 6)
				{
					// For 4 sockets this adds 45 degrees, a half step between sockets; for 8 it
					// adds 22, because the division is integer.
					angleOffset += 180/count;
				}
			}
			else if(OverrideInitialAngleOffsetIfNotMod2 && count % 2 == 1)
			{
				angleOffset += AngleOffsetIfNotMod2;
			}

			// For 3 sockets with InitialAngle 0 and the default -90 offset, the angles are -90, 30
			// and 150, so the first socket sits straight below the centre.
			float angle = angleOffset + ((float)index / (float)count) * 360;
			angle *= Mathf.Deg2Rad;

			// Convert to x and y
			var offset = new Vector3(Mathf.Cos(angle) * Radius, Mathf.Sin(angle) * Radius, 0);

			return offset;
		}

		void OnDrawGizmosSelected()
		{
			if(SpawnSockets && Portal != null)
			{
				var totalCount = Portal.KeyCountRequired;
				var myPos = this.transform.position;
				for(int i = 0; i < totalCount; i++)
				{
					Vector3 offset = GetRadialPosition(i, totalCount);

					// Make lines
					Gizmos.color = Color.green;
					Gizmos.DrawLine(myPos, myPos + offset);

					var rotation = Quaternion.identity;
					if(RotateSocketsToCenter)
					{
						rotation = Quaternion.Euler(0,0,offset.ToAngleDegrees()) 
							* Quaternion.Euler(0,0,RotateSocketsAngleOffset);
					}

					GizmoUtilities.DrawArrow(myPos + offset, (rotation * Vector3.right), Gizmos.color);
				}
			}
		}

		private void OnPortalKeyAdded(PortalBehaviour portal, int count)
		{
			SetLocked(count, false);
		}

		void SetLocked(int count, bool locked)
		{
			// When count exceeds the number of sockets nothing changes; for example, 5 keys with 4
			// sockets unlocks none.
			if(Sockets != null && Sockets.Length >= count)
			{
				for(int i = 0; i < count; i++)
				{
					Sockets[i].SetLocked(locked);
				}
			}
		}
	}
}
