/*
 * Settings popup opened from the start screen; it adds nothing to PopUpBase, whose Close closes it.
 */
public class PopUpSettings : KWCore.UI.PopUpBase
{
}
