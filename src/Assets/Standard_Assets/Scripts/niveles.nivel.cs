/*
 * Declares one untyped array field on a Unity component, kept outside serialization.
 */
using UnityEngine;
using System;
using UnityScript.Lang;

[Serializable]
public partial class niveles : MonoBehaviour
{
    /// <summary>
    /// Static, so all niveles instances share this one array.
    /// </summary>
    [NonSerialized]
    public static UnityScript.Lang.Array nivel;
}
