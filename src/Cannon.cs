/*
 * Holds the particle system that Tower plays while aiming.
 */
using UnityEngine;

public class Cannon : MonoBehaviour {
    public ParticleSystem particle;
}
