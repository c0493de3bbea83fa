// Stand-in for the Puppet2D rig component: holds the flip flag the game sets; there is no rig to mirror.
using UnityEngine;

public class Puppet2D_GlobalControl : MonoBehaviour
{
    public bool flip;
}
