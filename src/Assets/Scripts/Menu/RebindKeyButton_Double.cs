/*
 * Rebind button that carries a second key name besides keyName.
 */
using UnityEngine;

public class RebindKeyButton_Double : RebindKeyButton
{
    public string secondaryKeyName = "";
}
