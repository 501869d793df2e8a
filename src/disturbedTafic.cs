using UnityEngine;

/// <summary>
/// Sits on a vehicle: firstAttack holds until the first hit clears it, and a mental vehicle is
/// slammed straight down once before the flag is cleared.
/// </summary>
public class disturbedTafic : MonoBehaviour
{
    public bool firstAttack = true;
    public bool mental;
}
