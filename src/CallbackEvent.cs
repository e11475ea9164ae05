/*
 * Declares a callback delegate type that takes no arguments and returns nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;
using LuaInterface;

public delegate void CallbackEvent();
