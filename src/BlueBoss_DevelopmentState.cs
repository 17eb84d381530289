/*
 * Boss state subclass that adds nothing to BossState.
 */
using UnityEngine;

public class BlueBoss_DevelopmentState : BossState
{
}
