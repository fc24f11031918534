// Stand-in for the Star Dynasties engine: a fleet's strength, counted per kind of vessel.
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Combat;

namespace Telmetra.StarDynasties.Engine.Simulation.Military
{
    public readonly partial struct FleetStrength : IEquatable<FleetStrength>
    {
        public static readonly int VesselCount = Enum.GetValues(typeof(Vessel)).Length;
        public static readonly string[] VesselElement = Enum.GetNames(typeof(Vessel)).Select(n => " " + n + "s").ToArray();
        public static readonly FleetStrength Zero = new FleetStrength(new float[VesselCount]);

        private readonly float[] values;

        public FleetStrength(params float[] values)
        {
            this.values = new float[VesselCount];
            Array.Copy(values, this.values, Math.Min(values.Length, VesselCount));
        }

        public float this[Vessel vessel] => values == null ? 0f : values[(int)vessel];

        public float Total => values == null ? 0f : values.Sum();

        private static FleetStrength Combine(FleetStrength a, FleetStrength b, Func<float, float, float> f)
        {
            var result = new float[VesselCount];
            for (int i = 0; i < VesselCount; i++) result[i] = f(a[(Vessel)i], b[(Vessel)i]);
            return new FleetStrength(result);
        }

        public static FleetStrength operator +(FleetStrength a, FleetStrength b) => Combine(a, b, (x, y) => x + y);
        /// <summary>Never below zero per vessel.</summary>
        public static FleetStrength operator -(FleetStrength a, FleetStrength b) => Combine(a, b, (x, y) => Math.Max(0f, x - y));
        public static FleetStrength operator *(FleetStrength a, float f) => Combine(a, Zero, (x, _) => x * f);
        public static bool operator >(FleetStrength a, FleetStrength b) => a.Total > b.Total;
        public static bool operator <(FleetStrength a, FleetStrength b) => a.Total < b.Total;
        public static bool operator ==(FleetStrength a, FleetStrength b) => a.Equals(b);
        public static bool operator !=(FleetStrength a, FleetStrength b) => !a.Equals(b);

        public bool Equals(FleetStrength other)
        {
            for (int i = 0; i < VesselCount; i++)
                if (this[(Vessel)i] != other[(Vessel)i]) return false;
            return true;
        }

        public override bool Equals(object obj) => obj is FleetStrength other && Equals(other);

        public override int GetHashCode() => Total.GetHashCode();

        public override string ToString() => Total.ToString("n1");
    }
}
