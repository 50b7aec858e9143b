/*
 * Level-select screen using only the base Screen behaviour for back navigation.
 */
using UI;
using UnityEngine;

public class LevelSelectScreen : UI.Screen
{
}
