// Stand-in for the game engine: ParticleSystem. No particles are made. The module structs are views
// onto the system, as in the engine: setting a value through a copy of a module changes the system.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The system holds only a few settings as plain fields: start size and colour, whether it
    /// emits and at what rate, and whether velocity over lifetime is on, in which space and at what
    /// constant speed on each axis. Their starting values match the engine's defaults, and the
    /// engine's other modules and settings have no counterpart here.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        private float m_StartSize = 1f;
        private Color m_StartColor = Color.white;
        private bool m_EmissionEnabled = true;
        private float m_RateOverTime = 10f;
        private bool m_VelocityEnabled;
        private ParticleSystemSimulationSpace m_VelocitySpace = ParticleSystemSimulationSpace.Local;
        private float m_VelocityX, m_VelocityY, m_VelocityZ;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        // A value that may vary over a particle's life; here always a constant.
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // A colour that may vary; here always one colour.
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve startSize
            {
                get { return new MinMaxCurve(system.m_StartSize); }
                set { system.m_StartSize = value.constant; }
            }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(system.m_StartColor); }
                set { system.m_StartColor = value.color; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system.m_EmissionEnabled; }
                set { system.m_EmissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return new MinMaxCurve(system.m_RateOverTime); }
                set { system.m_RateOverTime = value.constant; }
            }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem system;
            internal VelocityOverLifetimeModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system.m_VelocityEnabled; }
                set { system.m_VelocityEnabled = value; }
            }

            public ParticleSystemSimulationSpace space
            {
                get { return system.m_VelocitySpace; }
                set { system.m_VelocitySpace = value; }
            }

            public MinMaxCurve x { get { return new MinMaxCurve(system.m_VelocityX); } set { system.m_VelocityX = value.constant; } }
            public MinMaxCurve y { get { return new MinMaxCurve(system.m_VelocityY); } set { system.m_VelocityY = value.constant; } }
            public MinMaxCurve z { get { return new MinMaxCurve(system.m_VelocityZ); } set { system.m_VelocityZ = value.constant; } }
        }
    }
}
