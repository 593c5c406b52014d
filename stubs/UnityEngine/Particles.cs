// Stand-in for the Unity engine (not rebuilt): ParticleSystem and the legacy ParticleEmitter, particles kept as data
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position, velocity;
            public float lifetime, startLifetime, size;
            public Color color;
        }

        List<Particle> list = new List<Particle>();
        float pending;
        public float emissionRate = 10f;
        public float startLifetime = 5f;
        public float startSpeed = 5f;
        public float startSize = 1f;
        public Color startColor = Color.white;

        public int particleCount { get { return list.Count; } }

        public void Emit(int count)
        {
            // Every particle starts at the transform position and moves straight along its forward
            // axis; Unity's particle system spreads particles over its shape module.
            for (int i = 0; i < count; i++)
                list.Add(new Particle { position = transform.position, velocity = transform.forward * startSpeed,
                    lifetime = startLifetime, startLifetime = startLifetime, size = startSize, color = startColor });
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, list.Count);
            list.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            list.Clear();
            for (int i = 0; i < size && i < particles.Length; i++) list.Add(particles[i]);
        }

        void Update()
        {
            float dt = Time.deltaTime;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Particle p = list[i];
                p.lifetime -= dt;
                p.position += p.velocity * dt;
                if (p.lifetime <= 0) list.RemoveAt(i); else list[i] = p;
            }
            pending += emissionRate * dt;
            int n = (int)(pending + 1e-4f);
            pending -= n;
            Emit(n);
        }
    }

    public class ParticleEmitter : Component
    {
        public struct Particle
        {
            public Vector3 position, velocity;
            public float energy, size;
            public Color color;
        }

        List<Particle> list = new List<Particle>();
        float pending;
        public bool emit = true;
        public float minEmission = 10f, maxEmission = 10f;
        public float minEnergy = 3f, maxEnergy = 3f;
        public float minSize = 0.1f, maxSize = 0.1f;

        public int particleCount { get { return list.Count; } }
        public Particle[] particles { get { return list.ToArray(); } }

        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color)
        {
            list.Add(new Particle { position = pos, velocity = velocity, energy = energy, size = size, color = color });
        }

        static float Pick(float min, float max) { return min == max ? min : Random.Range(min, max); }

        void Update()
        {
            float dt = Time.deltaTime;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Particle p = list[i];
                p.energy -= dt;
                p.position += p.velocity * dt;
                if (p.energy <= 0) list.RemoveAt(i); else list[i] = p;
            }
            if (!emit) return;
            pending += Pick(minEmission, maxEmission) * dt;
            int n = (int)(pending + 1e-4f);
            pending -= n;
            for (int i = 0; i < n; i++)
                Emit(transform.position, Vector3.zero, Pick(minSize, maxSize), Pick(minEnergy, maxEnergy), Color.white);
        }
    }
}
