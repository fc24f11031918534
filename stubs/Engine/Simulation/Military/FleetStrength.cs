// Stand-in for the Star Dynasties engine: a fleet's strength, counted per kind of vessel.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.GameplayComponents;
using Telmetra.StarDynasties.Engine.Simulation.Combat;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Simulation.Military
{
    public readonly partial struct FleetStrength : IEquatable<FleetStrength>
    {
        internal static readonly int VesselCount = Enum.GetValues(typeof(Vessel)).Length;
        public static readonly FleetStrength Zero = new FleetStrength(new float[VesselCount]);

        public static readonly RGBColor InterceptorColor = new RGBColor(0.4f, 0.8f, 1f);
        public static readonly RGBColor FrigateColor = new RGBColor(0.5f, 1f, 0.5f);
        public static readonly RGBColor BomberColor = new RGBColor(1f, 0.6f, 0.3f);
        public static readonly ITextElement InterceptorElement = new Icon(" Interceptors", "vessel_interceptor", InterceptorColor, LazyText.Get("Interceptors"), null);
        public static readonly ITextElement FrigateElement = new Icon(" Frigates", "vessel_frigate", FrigateColor, LazyText.Get("Frigates"), null);
        public static readonly ITextElement BomberElement = new Icon(" Bombers", "vessel_bomber", BomberColor, LazyText.Get("Bombers"), null);
        /// <summary>The element of each kind of vessel, by its number.</summary>
        public static readonly ITextElement[] VesselElement = { InterceptorElement, FrigateElement, BomberElement };

        private readonly float[] values;

        public FleetStrength(params float[] values)
        {
            this.values = new float[VesselCount];
            Array.Copy(values, this.values, Math.Min(values.Length, VesselCount));
        }

        public float this[Vessel vessel] => values == null ? 0f : values[(int)vessel];

        public float Interceptor => this[Vessel.Interceptor];
        public float Frigate => this[Vessel.Frigate];
        public float Bomber => this[Vessel.Bomber];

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

        /// <summary>The kinds of vessel there are any of, e.g. "+3.0 Interceptors, +1.5 Bombers"; "0" when none.</summary>
        public string AsNonDefaultText(bool showSign = false, int decimals = 0)
        {
            var parts = new List<string>();
            for (int i = 0; i < VesselCount; i++)
            {
                float v = this[(Vessel)i];
                if (Math.Round(v, decimals) != 0) parts.Add((showSign && v > 0 ? "+" : "") + v.ToString("n" + decimals) + VesselElement[i].Text);
            }
            return parts.Count == 0 ? 0f.ToString("n" + decimals) : string.Join(", ", parts);
        }

        public override string ToString() => Total.ToString("n1");
    }
}
