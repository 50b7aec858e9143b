/*
 * Speed upgrade cell, at max when its one-based level equals LevelMaxSpeed.
 */
using UnityEngine;
using KWCore.Utils;

public class UpgradeUICellSpeed : UpgradeUICell
{
    protected override bool IsMaxLevel()
    {
        return GetLevel() == MonoSingleton<UpgradeManager>.Instance.LevelMaxSpeed();
    }
}
