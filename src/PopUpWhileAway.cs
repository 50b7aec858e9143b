/*
 * Offline-earnings popup that uses the base earnings behaviour unchanged.
 */
using KWCore;
using KWCore.Utils;
using KWCore.UI;
using KWGameplay;

public class PopUpWhileAway : PopUpEarnings
{
}
