using System;
using UnityEngine;

/// <summary>
/// Represents a level in the game.
/// </summary>
[Serializable]
public partial class niveles : MonoBehaviour
{
    public virtual void Main()
    {
    }
}
