/*
 * Ramp upgrade cell, at max when its one-based level equals LevelMaxRamp.
 */
using UnityEngine;
using KWCore.Utils;

public class UpgradeUICellRamp : UpgradeUICell
{
    protected override bool IsMaxLevel()
    {
        bool isMax = (GetLevel()) == MonoSingleton<UpgradeManager>.Instance.LevelMaxRamp();
        return isMax;
    }
}
