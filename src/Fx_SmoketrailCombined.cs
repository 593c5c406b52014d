using System;
using UnityEngine;

// Token: 0x02000152 RID: 338
public class Fx_SmoketrailCombined : MonoBehaviour
{
    // Token: 0x0400063D RID: 1597
    public ParticleEmitter emitter;

    // Token: 0x0400063E RID: 1598
    private float nextEmitTime;

    // Token: 0x0400063F RID: 1599
    public Vector3 pVelosity = Vector3.zero;

    // Token: 0x04000640 RID: 1600
    public float pSizeMin = 0.7f;

    // Token: 0x04000641 RID: 1601
    public float pSizeMax = 1.5f;

    // Token: 0x04000642 RID: 1602
    public float pEnergyMin = 1f;

    // Token: 0x04000643 RID: 1603
    public float pEnergyMax = 1.2f;

    // Token: 0x04000644 RID: 1604
    public Color pColor = Color.white;

    // Token: 0x04000645 RID: 1605
    public float minEmitIntervals = 0.1f;

    // Token: 0x04000646 RID: 1606
    public float maxEmitIntervals = 0.1f;

    // Token: 0x06000632 RID: 1586 RVA: 0x000526F6 File Offset: 0x00050AF6
    private void FixedUpdate()
    {
        // Runs on the physics tick, so emission is paced by Time.time rather than by call count;
        // with both intervals at 0.1 a puff is emitted at most every 0.1 s.
        if (Time.time >= this.nextEmitTime)
        {
            float minEnergy = UnityEngine.Random.Range(this.pEnergyMin, this.pEnergyMax);
            float size = UnityEngine.Random.Range(this.pSizeMin, this.pSizeMax);
            // The next emit time is set from the current time, not the previous target, so a late
            // tick delays every later puff instead of bunching them up.
            this.nextEmitTime = UnityEngine.Random.Range(this.minEmitIntervals, this.maxEmitIntervals) + Time.time;
            this.emitter.Emit(base.transform.position, this.pVelosity, size, minEnergy, this.pColor);
        }
    }
}
