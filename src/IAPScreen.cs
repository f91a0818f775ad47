/*
 * Declares the in-app purchase panel as a DUIPanel with no members of its own.
 */
#region Using Statements
using DynamicUI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using HandyUtilities;
#endregion

public class IAPScreen: DUIPanel
{
}
