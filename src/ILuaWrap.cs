/*
 * Sets a contract for types that expose a single parameterless Register method.
 */
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;
using LuaInterface;

public interface ILuaWrap
{
    void Register();
}
