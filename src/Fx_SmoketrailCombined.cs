/*
 * Emits smoke-trail particles from this object's position through the assigned ParticleEmitter,
 * one particle per timer tick in FixedUpdate, with size, energy and the next delay each drawn at
 * random from the public min/max pairs.
 */
using System;
using UnityEngine;

public class Fx_SmoketrailCombined : MonoBehaviour
{
    public ParticleEmitter emitter;

    private float nextEmitTime;

    public Vector3 pVelosity = Vector3.zero;

    public float pSizeMin = 0.7f;

    public float pSizeMax = 1.5f;

    public float pEnergyMin = 1f;

    public float pEnergyMax = 1.2f;

    public Color pColor = Color.white;

    public float minEmitIntervals = 0.1f;

    public float maxEmitIntervals = 0.1f;

    private void FixedUpdate()
    {
        // The default interval range of 0.1 to 0.1 gives one particle every 0.1 s, and never more
        // than one per physics step.
        if (Time.time >= this.nextEmitTime)
        {
            float energy = UnityEngine.Random.Range(this.pEnergyMin, this.pEnergyMax);
            float size = UnityEngine.Random.Range(this.pSizeMin, this.pSizeMax);
            this.nextEmitTime = UnityEngine.Random.Range(this.minEmitIntervals, this.maxEmitIntervals) + Time.time;
            this.emitter.Emit(transform.position, this.pVelosity, size, energy, this.pColor);
        }
    }
}
