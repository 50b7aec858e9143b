/*
 * A BaseBehaviour component that adds no logic of its own.
 */
using KWCore.Utils;
using UnityEngine;

public class AndroidAdIcon : BaseBehaviour
{
    private void Awake()
    {

    }
}
