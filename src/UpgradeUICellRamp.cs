/*
 * Ramp upgrade cell, at max when its one-based level equals LevelMaxRamp.
 */
using UnityEngine;
using KWCore.Utils;

public class UpgradeUICellRamp : UpgradeUICell
{
    protected override bool IsMaxLevel()
    {
        return GetLevel() == MonoSingleton<UpgradeManager>.Instance.LevelMaxRamp();
    }
}
