/*
 * Turns input-action presses and releases into emulated switch changes on the table manager, with
 * one subclass per machine family. The base constructor registers a fixed set of keyboard actions
 * with the global input manager and subscribes OnActionChanged to its action-state callbacks. Each
 * subclass constructor then assigns its family's switch numbers to the sw fields and calls
 * InitKeySwitches, which fills m_Switches through AddActionSwitch. At run time each change of a
 * linked action is forwarded to BxTableManager.s_TableManager.SetSwitch once per linked slot. The
 * field assignments have to come before InitKeySwitches, because AddActionSwitch stores the
 * integer it receives at call time, so a later change to an sw field does not alter a link already
 * made.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Maps input actions to emulated switch numbers. Subclasses set their sw fields and then call
/// InitKeySwitches from their own constructor; the base constructor runs first and only registers
/// keys.
/// </summary>
public class BxDriver
{
        /// <summary>
        /// Marks a switch this machine family does not define; the base class never links any
        /// action to it.
        /// </summary>
        public const int c_undefined = -100;
        /// <summary>
        /// One action can drive several switches, and the same slot may appear more than once in
        /// its list.
        /// </summary>
        protected Dictionary<string, List<int>> m_Switches = new Dictionary<string, List<int>>();
        /// <summary>
        /// These fields hold switch slot numbers and start at c_undefined. A subclass overwrites
        /// the ones its family uses before calling InitKeySwitches; at run time only the values
        /// passed to AddActionSwitch matter.
        /// </summary>
        public int swCoin1 = c_undefined;
        public int swCoin2 = c_undefined;
        public int swCoin3 = c_undefined;
        public int swCoin4 = c_undefined;
        public int swStartButton = c_undefined;
        public int swDiagnostic = c_undefined;
        public int swTilt = c_undefined;
        public int swSlamTilt = c_undefined;
        public int swTest = c_undefined;
        public int swAdvance = c_undefined;
        public int swUpDown = c_undefined;
        public int swCPUDiag = c_undefined;
        public int swSoundDiag = c_undefined;
        public int swBallRollTilt = c_undefined;
        public int swHiScoreReset = c_undefined;
        public int swCancel = c_undefined;
        public int swDown = c_undefined;
        public int swUp = c_undefined;
        public int swEnter = c_undefined;
        public int swCoinDoor = c_undefined;
        /// <summary>
        /// The subclasses link the flipper fields to the LeftFlipCommand and RightFlipCommand
        /// actions, not to any key registered in InitKeys.
        /// </summary>
        public int swLRFlip = c_undefined;
        public int swLLFlip = c_undefined;
        public int swURFlip = c_undefined;
        public int swULFlip = c_undefined;

        /// <summary>
        /// This body runs before a subclass constructor body, so the callback is subscribed before
        /// any switch is linked; a change that arrives in between finds m_Switches empty and is
        /// ignored.
        /// </summary>
        public BxDriver ()
        {
                // Keys are registered even without an input manager, in which case AddActionKey
                // only logs an error.
                InitKeys();
                // Each driver instance adds its own handler, so if two drivers are alive, both
                // receive every action change and both set their switches.
                if (BxInputManager.g_InputManager == null) {
                        Utils.U3DP_Debug(Utils.DebugType.Error, "BxDriver: Input Manager not initialized!", 1);
                } else {
                        // Without this subscription no switch is ever set, even though switches
                        // are still mapped.
                        BxInputManager.g_InputManager.m_ActionStateChangedCallbacks += new BxInputActionStateChangedCB(OnActionChanged);
                }
        }

        /// <summary>
        /// Registers a binary action bound to a single key, with the second key set to KeyCode.None
        /// and both string arguments empty. The speed defaults to Slow, and InitKeys also passes
        /// Slow explicitly on every call.
        /// </summary>
        public virtual void AddActionKey (string actionName, KeyCode key, BxInputManager.UpdateSpeed speed = BxInputManager.UpdateSpeed.Slow)
        {
                if (BxInputManager.g_InputManager == null) {
                        Utils.U3DP_Debug(Utils.DebugType.Error, "Input Manager not initialized!", 1);
                } else {
                        BxInputManager.g_InputManager.AddInputAction(actionName, BxInputAction.ActionType.Binary, speed, key, "", KeyCode.None, "");
                }
        }

        /// <summary>
        /// Duplicates are not filtered; calling it twice with one slot sets that switch twice per
        /// change.
        /// </summary>
        public virtual void AddActionSwitch (string actionName, int switchSlot)
        {
                // The first link for an action creates its list, and later links are appended in
                // call order. OnActionChanged sets the switches in that same order.
                if (m_Switches.ContainsKey(actionName)) {
                        m_Switches[actionName].Add(switchSlot);
                } else {
                        List<int> slots = new List<int>();
                        slots.Add(switchSlot);
                        m_Switches.Add(actionName, slots);
                }
        }

        /// <summary>
        /// An unknown action only logs a warning. Removing an action's last slot leaves an empty
        /// list under its name, so later changes still match the action but set nothing. Example:
        /// with the list [112, 116, 112], removing slot 112 leaves [116].
        /// </summary>
        public virtual void RemoveActionSwitch (string actionName, int switchSlot)
        {
                if (!m_Switches.ContainsKey(actionName)) {
                        Utils.U3DP_Debug(Utils.DebugType.Warning, "Action " + actionName + " cannot be found while unlinking.", 5);
                        return;
                }
                // Every copy of the slot is removed, not just the first.
                List<int> matching = m_Switches[actionName].FindAll(item => item == switchSlot);
                // The loop walks the separate list returned by FindAll, because removing items
                // from m_Switches[actionName] while enumerating that same list would throw.
                foreach (int slot in matching) {
                        m_Switches[actionName].Remove(slot);
                }
        }

        /// <summary>
        /// Several actions share one key, for example Alpha7 for keyCancel, keyUpDown, keySelfTest
        /// and keyBlack; only the actions a driver links to switches have any effect.
        /// </summary>
        public virtual void InitKeys ()
        {
                // The F1 to F6 keys, B, T, the joystick keys, the fire keys and the game-specific
                // keys register actions that none of the drivers below links to a switch.
                AddActionKey("keyShowOpts", KeyCode.F1, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyShowKeys", KeyCode.F2, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyReset", KeyCode.F3, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyFrame", KeyCode.F4, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyDoubleSize", KeyCode.F5, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyShowDips", KeyCode.F6, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyAddBall", KeyCode.B, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyBangBack", KeyCode.T, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyInsertCoin1", KeyCode.Alpha3, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyInsertCoin2", KeyCode.Alpha4, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyInsertCoin3", KeyCode.Alpha5, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyInsertCoin4", KeyCode.Alpha6, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keySlamDoorHit", KeyCode.Home, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyCoinDoor", KeyCode.End, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyCancel", KeyCode.Alpha7, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyDown", KeyCode.Alpha8, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyUp", KeyCode.Alpha9, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyEnter", KeyCode.Alpha0, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyAdvance", KeyCode.Alpha8, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyUpDown", KeyCode.Alpha7, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyCPUDiag", KeyCode.Alpha9, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keySoundDiag", KeyCode.Alpha0, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyMasterEnter", KeyCode.PageUp, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyHiScoreReset", KeyCode.Keypad6, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keySelfTest", KeyCode.Alpha7, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyBlack", KeyCode.Alpha7, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyGreen", KeyCode.Alpha8, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyRed", KeyCode.Alpha9, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyKPGame", KeyCode.Alpha6, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyKPEnter", KeyCode.KeypadEnter, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyUpperLeft", KeyCode.A, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyUpperRight", KeyCode.Quote, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyFront", KeyCode.Alpha2, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyRules", KeyCode.R, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyJoyUp", KeyCode.UpArrow, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyJoyDown", KeyCode.DownArrow, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyJoyLeft", KeyCode.LeftArrow, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyJoyRight", KeyCode.RightArrow, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyFire1", KeyCode.LeftControl, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyFire2", KeyCode.RightAlt, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyGameSpecific1", KeyCode.Q, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyGameSpecific2", KeyCode.W, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyGameSpecific3", KeyCode.E, BxInputManager.UpdateSpeed.Slow);
                AddActionKey("keyGameSpecific4", KeyCode.R, BxInputManager.UpdateSpeed.Slow);
        }

        /// <summary>
        /// Left empty here, so a plain BxDriver maps no switches.
        /// </summary>
        public virtual void InitKeySwitches ()
        {
        }

        /// <summary>
        /// Actions without a mapping, including the keys that were registered but never linked, are
        /// ignored.
        /// </summary>
        public virtual void OnActionChanged (string actionName, bool state)
        {
                // Example for BxDriver_wpc: pressing the key behind LeftFlipCommand finds the list
                // [114, 118], so SetSwitch(114, true) runs and then SetSwitch(118, true); the
                // release repeats both calls with false.
                if (m_Switches.ContainsKey(actionName)) {
                        foreach (int slot in m_Switches[actionName]) {
                                // Both press and release are passed on, so the switch follows the
                                // key state.
                                BxTableManager.s_TableManager.SetSwitch(slot, state);
                        }
                }
        }
}

/// <summary>
/// Links the CPU and sound diagnostics, start, three coin slots, tilt, slam tilt and the two lower
/// flippers.
/// </summary>
public class BxDriver_BALLY : BxDriver
{
        public BxDriver_BALLY ()
        {
                // Negative numbers are passed on to SetSwitch unchanged, like any other slot.
                swCPUDiag = -6;
                swSoundDiag = -5;
                swTilt = 7;
                swBallRollTilt = 2;
                swSlamTilt = 16;
                swCoin3 = 9;
                swCoin2 = 10;
                swCoin1 = 11;
                swStartButton = 6;
                swLRFlip = 82;
                swLLFlip = 84;
                // Called after the fields are set, because AddActionSwitch copies the current
                // values.
                InitKeySwitches();
        }

        /// <summary>
        /// Makes ten links. StartCommand, Tilt and the two flip commands are not among the actions
        /// InitKeys registers, so they take effect only when the input manager reports actions
        /// under those exact names.
        /// </summary>
        public override void InitKeySwitches ()
        {
                AddActionSwitch("keyCPUDiag", swCPUDiag);
                AddActionSwitch("keySoundDiag", swSoundDiag);
                AddActionSwitch("StartCommand", swStartButton);
                AddActionSwitch("keyInsertCoin1", swCoin1);
                AddActionSwitch("keyInsertCoin2", swCoin2);
                AddActionSwitch("keyInsertCoin3", swCoin3);
                AddActionSwitch("Tilt", swTilt);
                AddActionSwitch("keySlamDoorHit", swSlamTilt);
                AddActionSwitch("LeftFlipCommand", swLLFlip);
                AddActionSwitch("RightFlipCommand", swLRFlip);
        }
}

/// <summary>
/// Has no start-button link and no menu-button links; coins 1 to 4 use slots 0 to 3.
/// </summary>
public class BxDriver_GTS3 : BxDriver
{
        public BxDriver_GTS3 ()
        {
                // Slot 0 is an ordinary switch here, because only c_undefined marks a switch as
                // absent.
                swCoin1 = 0;
                swCoin2 = 1;
                swCoin3 = 2;
                swCoin4 = 3;
                // swDiagnostic is linked to the keyCPUDiag action, because this family has no
                // separate CPU diagnostic switch.
                swDiagnostic = -8;
                swTilt = -7;
                swSlamTilt = -6;
                swLRFlip = 141;
                swLLFlip = 143;
                InitKeySwitches();
        }

        /// <summary>
        /// Makes nine links. keyCPUDiag is the only diagnostic key, and keyInsertCoin4 is linked
        /// here while StartCommand is not.
        /// </summary>
        public override void InitKeySwitches ()
        {
                AddActionSwitch("keyCPUDiag", swDiagnostic);
                AddActionSwitch("keyInsertCoin1", swCoin1);
                AddActionSwitch("keyInsertCoin2", swCoin2);
                AddActionSwitch("keyInsertCoin3", swCoin3);
                AddActionSwitch("keyInsertCoin4", swCoin4);
                AddActionSwitch("Tilt", swTilt);
                AddActionSwitch("keySlamDoorHit", swSlamTilt);
                AddActionSwitch("LeftFlipCommand", swLLFlip);
                AddActionSwitch("RightFlipCommand", swLRFlip);
        }
}

public class BxDriver_SYS80 : BxDriver
{
        public BxDriver_SYS80 ()
        {
                // The coin, start and tilt slots step by ten from 17 to 57, for example coin 2 is
                // 27 and start is 47; slam tilt is -1.
                swTest = 7;
                swCoin1 = 17;
                swCoin2 = 27;
                swCoin3 = 37;
                swStartButton = 47;
                swTilt = 57;
                swSlamTilt = -1;
                swLRFlip = 112;
                swLLFlip = 114;
                InitKeySwitches();
        }

        /// <summary>
        /// Links the same actions as BxDriver_BALLY except keySoundDiag, with swTest on keyCPUDiag
        /// in place of a CPU diagnostic switch.
        /// </summary>
        public override void InitKeySwitches ()
        {
                // Switch 7 is the test switch, driven by the keyCPUDiag key.
                AddActionSwitch("keyCPUDiag", swTest);
                AddActionSwitch("StartCommand", swStartButton);
                AddActionSwitch("keyInsertCoin1", swCoin1);
                AddActionSwitch("keyInsertCoin2", swCoin2);
                AddActionSwitch("keyInsertCoin3", swCoin3);
                AddActionSwitch("Tilt", swTilt);
                AddActionSwitch("keySlamDoorHit", swSlamTilt);
                AddActionSwitch("LeftFlipCommand", swLLFlip);
                AddActionSwitch("RightFlipCommand", swLRFlip);
        }
}

/// <summary>
/// Links four diagnostic actions to negative slots and the cabinet controls to small positive
/// slots.
/// </summary>
public class BxDriver_s11 : BxDriver
{
        public BxDriver_s11 ()
        {
                // The four diagnostic actions take slots -7 to -4 in the order advance, up/down,
                // CPU, sound, and the cabinet switches that follow take 1 to 8.
                swAdvance = -7;
                swUpDown = -6;
                swCPUDiag = -5;
                swSoundDiag = -4;
                swTilt = 1;
                swBallRollTilt = 2;
                swStartButton = 3;
                swCoin3 = 4;
                swCoin2 = 5;
                swCoin1 = 6;
                swSlamTilt = 7;
                swHiScoreReset = 8;
                swLRFlip = 82;
                swLLFlip = 84;
                InitKeySwitches();
        }

        /// <summary>
        /// Makes thirteen links, including keyHiScoreReset on slot 8.
        /// </summary>
        public override void InitKeySwitches ()
        {
                // Of the actions bound to Alpha8 in InitKeys, this driver links only keyAdvance;
                // keyDown and keyGreen stay unlinked.
                AddActionSwitch("keyAdvance", swAdvance);
                AddActionSwitch("keyUpDown", swUpDown);
                AddActionSwitch("keyCPUDiag", swCPUDiag);
                AddActionSwitch("keySoundDiag", swSoundDiag);
                AddActionSwitch("StartCommand", swStartButton);
                AddActionSwitch("keyInsertCoin1", swCoin1);
                AddActionSwitch("keyInsertCoin2", swCoin2);
                AddActionSwitch("keyInsertCoin3", swCoin3);
                AddActionSwitch("Tilt", swTilt);
                AddActionSwitch("keySlamDoorHit", swSlamTilt);
                AddActionSwitch("keyHiScoreReset", swHiScoreReset);
                AddActionSwitch("LeftFlipCommand", swLLFlip);
                AddActionSwitch("RightFlipCommand", swLRFlip);
        }
}

/// <summary>
/// Uses the same numbers and links as BxDriver_s11; a change to one has to be made in both.
/// </summary>
public class BxDriver_s7 : BxDriver
{
        /// <summary>
        /// Derives directly from BxDriver rather than from BxDriver_s11, so each class sets and
        /// links its own copy of these values.
        /// </summary>
        public BxDriver_s7 ()
        {
                // For example, keySoundDiag ends up on -4 and keySlamDoorHit on 7, the same as in
                // BxDriver_s11.
                swAdvance = -7;
                swUpDown = -6;
                swCPUDiag = -5;
                swSoundDiag = -4;
                swTilt = 1;
                swBallRollTilt = 2;
                swStartButton = 3;
                swCoin3 = 4;
                swCoin2 = 5;
                swCoin1 = 6;
                swSlamTilt = 7;
                swHiScoreReset = 8;
                swLRFlip = 82;
                swLLFlip = 84;
                InitKeySwitches();
        }

        /// <summary>
        /// Makes the same thirteen links, in the same order, as BxDriver_s11.InitKeySwitches.
        /// </summary>
        public override void InitKeySwitches ()
        {
                AddActionSwitch("keyAdvance", swAdvance);
                AddActionSwitch("keyUpDown", swUpDown);
                AddActionSwitch("keyCPUDiag", swCPUDiag);
                AddActionSwitch("keySoundDiag", swSoundDiag);
                AddActionSwitch("StartCommand", swStartButton);
                AddActionSwitch("keyInsertCoin1", swCoin1);
                AddActionSwitch("keyInsertCoin2", swCoin2);
                AddActionSwitch("keyInsertCoin3", swCoin3);
                AddActionSwitch("Tilt", swTilt);
                AddActionSwitch("keySlamDoorHit", swSlamTilt);
                AddActionSwitch("keyHiScoreReset", swHiScoreReset);
                AddActionSwitch("LeftFlipCommand", swLLFlip);
                AddActionSwitch("RightFlipCommand", swLRFlip);
        }
}

/// <summary>
/// Links the four menu-button actions plus coins, start, tilt, slam tilt and the lower flippers.
/// </summary>
public class BxDriver_sam : BxDriver
{
        public BxDriver_sam ()
        {
                // Service buttons use slots -3 to 0; swEnter is 0, a real slot and not the
                // undefined value.
                swCancel = -3;
                swDown = -2;
                swUp = -1;
                swEnter = 0;
                // Start uses slot 16 and the coins use 65 to 67; tilt and slam tilt are -7 and -6.
                swStartButton = 16;
                swTilt = -7;
                swSlamTilt = -6;
                swCoin1 = 65;
                swCoin2 = 66;
                swCoin3 = 67;
                swLRFlip = 82;
                swLLFlip = 84;
                InitKeySwitches();
        }

        /// <summary>
        /// Links keyCancel, keyDown, keyUp and keyEnter, which InitKeys binds to Alpha7 through
        /// Alpha0, instead of the diagnostic actions that share those keys.
        /// </summary>
        public override void InitKeySwitches ()
        {
                AddActionSwitch("keyInsertCoin1", swCoin1);
                AddActionSwitch("keyInsertCoin2", swCoin2);
                AddActionSwitch("keyInsertCoin3", swCoin3);
                AddActionSwitch("keyCancel", swCancel);
                AddActionSwitch("keyDown", swDown);
                AddActionSwitch("keyUp", swUp);
                AddActionSwitch("keyEnter", swEnter);
                AddActionSwitch("StartCommand", swStartButton);
                AddActionSwitch("Tilt", swTilt);
                AddActionSwitch("keySlamDoorHit", swSlamTilt);
                AddActionSwitch("LeftFlipCommand", swLLFlip);
                AddActionSwitch("RightFlipCommand", swLRFlip);
        }
}

/// <summary>
/// The only driver that links the coin-door action and the upper-flipper switches.
/// </summary>
public class BxDriver_wpc : BxDriver
{
        public BxDriver_wpc ()
        {
                // Every slot in this driver is positive: coins 1 to 4 use 1 to 4 and the menu
                // buttons use 5 to 8.
                swCoin1 = 1;
                swCoin2 = 2;
                swCoin3 = 3;
                swCoin4 = 4;
                swCancel = 5;
                swDown = 6;
                swUp = 7;
                swEnter = 8;
                swStartButton = 13;
                // The coin door is 22 and slam tilt is 21; swTilt stays c_undefined, and this
                // driver does not link the Tilt action.
                swCoinDoor = 22;
                swSlamTilt = 21;
                // Lower flippers use 112 and 114 and upper flippers 116 and 118.
                swLRFlip = 112;
                swLLFlip = 114;
                swURFlip = 116;
                swULFlip = 118;
                InitKeySwitches();
        }

        /// <summary>
        /// Makes fifteen links across thirteen actions; keyCoinDoor, bound to End in InitKeys, is
        /// linked by no other driver.
        /// </summary>
        public override void InitKeySwitches ()
        {
                AddActionSwitch("keyInsertCoin1", swCoin1);
                AddActionSwitch("keyInsertCoin2", swCoin2);
                AddActionSwitch("keyInsertCoin3", swCoin3);
                AddActionSwitch("keyInsertCoin4", swCoin4);
                AddActionSwitch("keyCancel", swCancel);
                AddActionSwitch("keyDown", swDown);
                AddActionSwitch("keyUp", swUp);
                AddActionSwitch("keyEnter", swEnter);
                AddActionSwitch("StartCommand", swStartButton);
                AddActionSwitch("keyCoinDoor", swCoinDoor);
                AddActionSwitch("keySlamDoorHit", swSlamTilt);
                AddActionSwitch("LeftFlipCommand", swLLFlip);
                AddActionSwitch("RightFlipCommand", swLRFlip);
                // Each flipper command is added a second time, so one key press drives both the
                // lower and the upper switch on that side.
                AddActionSwitch("LeftFlipCommand", swULFlip);
                AddActionSwitch("RightFlipCommand", swURFlip);
        }
}
