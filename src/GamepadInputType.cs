/*
 * Enumerates gamepad sticks, stick clicks, buttons, bumpers, triggers and menu buttons, ending
 * with None.
 */
using UnityEngine;
using UnityEngine.UI;

public enum GamepadInputType
{
    LeftStick,
    RightStick,
    DPad,
    LeftStickClick,
    RightStickClick,
    D,
    U,
    L,
    R,
    LB,
    RB,
    LT,
    RT,
    Back,
    Start,
    
    ConsoleButton,
    
    None
}
