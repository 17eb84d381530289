/*
 * Boss state controller for the white boss; it adds nothing to the base.
 */
using UnityEngine;

public class WhiteBoss_BossStateController : BossStateController
{
}
