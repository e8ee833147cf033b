using System;
using UnityEngine;

/// <summary>
/// Represents a level in the game.
/// </summary>
public partial class niveles : MonoBehaviour
{
    public virtual void Main()
    {
    }
}
