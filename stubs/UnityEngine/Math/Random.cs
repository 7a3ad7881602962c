// Stand-in for Unity's UnityEngine.Random (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Draws from the process-wide shared System.Random, which cannot be reseeded, so a run's
        /// numbers cannot be repeated the way Unity's can after Random.InitState.
        /// </summary>
        private static readonly System.Random generator = System.Random.Shared;

        // Uniform in 0..1, both ends included.
        public static float value
        {
            get { return (float)(generator.NextInt64(0, 0x100000000L) / 4294967295.0); }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            if (minInclusive < maxExclusive)
            {
                return (int)generator.NextInt64(minInclusive, maxExclusive);
            }
            return (int)generator.NextInt64(maxExclusive + 1L, minInclusive + 1L);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }

        // Uniformly distributed rotation.
        public static Quaternion rotation
        {
            get
            {
                double u1 = generator.NextDouble();
                double u2 = generator.NextDouble() * 2.0 * Math.PI;
                double u3 = generator.NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1);
                double b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
