using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace dortelor.tech
{
	/// <summary>
	/// Base class for the seeded generators. Every draw is built on NextDouble, which derived
	/// classes must make return values in [0, 1). The integer helpers truncate, so their upper
	/// bounds are exclusive.
	/// </summary>
	public abstract class IRandom
	{
        public abstract class State
        {
            public int[] seed;
            public abstract State Clone();
            public abstract void SetSeed(int seed);
            public double? nextGauss = null;
        }

        /// <summary>
        /// Gives set behaviour on top of SortedList: the values are the keys and the byte is
        /// unused. Enumeration yields pairs in ascending key order, and adding a duplicate throws.
        /// </summary>
        public class StubSortedSet<T> : SortedList<T, byte>
        {
            /// <summary>
            /// Min and Max return default(T) on an empty set instead of throwing.
            /// </summary>
            public T Min { get { if (Count < 1) return default(T); else return this.Keys[0]; } }
            public T Max { get { if (Count < 1) return default(T); else return this.Keys[Keys.Count - 1]; } }

            public bool Contains(T value) { return this.ContainsKey(value); }
            public void Add(T value) { base.Add(value, 0); }

        }

        protected State state;


        public IRandom() { ; }
        public IRandom(int seed) { ; }

        /// <summary>
        /// Returns a copy, so the snapshot doesn't advance with later draws. SetState keeps the
        /// very object it is given, so restoring the same snapshot a second time needs a fresh copy
        /// each time.
        /// </summary>
        public virtual State GetState() { return state.Clone(); }
        public virtual void SetState(State _state) { state = _state; }

        public abstract double NextDouble(); // must be implemented by derived classes
        public virtual int Next() { return (int)(NextDouble() * Int32.MaxValue); }
        /// <summary>
        /// For a non-negative maxValue the result is in [0, maxValue), for example 0 or 1 when
        /// maxValue is 2.
        /// </summary>
        public virtual int Next(int maxValue) { return (int)(NextDouble() * maxValue); }
        public virtual int Next(int minValue, int maxValue) { return (int)Math.Floor(minValue + (maxValue - minValue) * NextDouble()); }




        /// <summary>
        /// Box-Muller: each pair of uniform draws yields two normal values. The second value is
        /// kept in the state and returned by the next call, so it is part of what GetState copies.
        /// </summary>
        public double NextGauss(double mu, double sigma)
        {
            double? z;

            z = state.nextGauss;
            state.nextGauss = null;

            if (z == null)
            {
                double x2pi = NextDouble() * Math.PI * 2;
                // 1.0 - NextDouble() lies in (0, 1], so the log never sees zero.
                double g2rad = Math.Sqrt(-2.0 * Math.Log(1.0 - NextDouble()));
                z = Math.Cos(x2pi) * g2rad;
                state.nextGauss = Math.Sin(x2pi) * g2rad;
            }

            double? g = (z == null) ? null : z * sigma;
            var result = mu + g;
            return result.Value;
        }

        public float NextGauss(float mu, float sigma) { return (float)NextGauss((double)mu, (double)sigma); }

        public float NextFloat() { return (float)NextDouble(); }
        public float NextFloat(float minValue, float maxValue) { return (float)NextDouble((double)minValue, (double)maxValue); }
        public double NextDouble(double minValue, double maxValue) { return (minValue + (maxValue - minValue) * NextDouble()); }
        /// <summary>
        /// Triangular sample by inverting the CDF. a is the minimum, b the maximum and c the mode,
        /// and the inputs must satisfy a &lt;= c &lt;= b with a &lt; b.
        /// </summary>
        public double NextTriangular(double a, double b, double c)
        {
            double u = NextDouble();
            return ((u < ((c - a) / (b - a))) ? a + Math.Sqrt(u * (b - a) * (c - a)) : b - Math.Sqrt((1 - u) * (b - a) * (b - c)));
        }

        public bool NextBoolean() { return Next(2) > 0; }

        /// <summary>
        /// Each step swaps item i with a random index in [0, i], which gives a uniform shuffle in
        /// place.
        /// </summary>
        public void Shuffle<T>(IList<T> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                int k = Next(0, i + 1);
                T t = list[k]; list[k] = list[i]; list[i] = t;
            }
            return;
        }
        /// <summary>
        /// Throws on an empty sequence.
        /// </summary>
        public T Choice<T>(IList<T> sequence) { return sequence[Next(sequence.Count)]; }
        // choose a random item from a sequence, and then delete it
        public T TakeItem<T>(IList<T> sequence) {
            int i = Next(sequence.Count);
            T item = sequence[i];
            sequence.RemoveAt(i);
            return item; 
        }


        /// <summary>
        /// Picks n distinct values from [a, b]. Each draw comes from the range shrunk by the values
        /// already taken, and is then stepped past each taken value in ascending order. Example
        /// with a=1, b=5 after 3 is taken: a draw of 3 becomes 4, while a draw of 2 stays 2. n must
        /// not exceed b - a + 1.
        /// </summary>
        public int[] Permutation(int a, int b, int n)
        {
            // given the set D = {a..b}
            // produce a sequence of n random elements from D, *without replacement* (a "subset")
            // ie. generalization of Python's sample method
            List<int> s = new List<int>();

            StubSortedSet<int> S = new StubSortedSet<int>(); // unity fail

            for (int i = 0; i < n; i++)
            {
                int x = Next(a, b + 1 - i);
                // The ascending order matters: one bump can push x onto a later taken value, which
                // then bumps it again.
                foreach (var p in S)
                {
                    if (x >= p.Key) x++;
                }
                s.Add(x);
                S.Add(x);
            }
            return s.ToArray();
        }

        /// <summary>
        /// Values start at 1, which is why ChooseN subtracts 1 when indexing.
        /// </summary>
        public int[] Permutation(int b, int n) { return Permutation(1, b, n); } // Adapted from Simpy
        public IList<T> ChooseN<T>(IList<T> sequence, int n)
        {
            // choose n random items in the sequence
            if (n == 1) return new T[] { Choice(sequence) };

            int[] P = Permutation(sequence.Count, n);
            var result = new List<T>();
            foreach (var i in P)
            {
                result.Add(sequence[i - 1]);
            }
            return result;
        }

        /// <summary>
        /// Weights are integer counts, not probabilities. Example {A:1, B:3}: the total is 4, a
        /// draw of 0 gives A and draws of 1 to 3 give B. Draws are made with replacement, so a key
        /// can appear more than once.
        /// </summary>
        public IList<K> DiscretePDF<K>(SortedDictionary<K, int> dist, int count = 1)
        {
            // PDF relies on values representing counts, not probabilities
            int total = dist.Values.ToList<int>().Sum();

            var result = new List<K>();

            for (int c = 0; c < count; c++)
            {
                int n = Next(0, total);
                int i = 0;
                foreach (var kv in dist)
                {
                    i += kv.Value;
                    if (n < i)
                    {
                        result.Add(kv.Key);
                        break;
                    }
                }
            }
            return result;
        }

    }

    public class sysRandom : IRandom
    {
        System.Random rng;
        private class SysState : State
        {
            public override State Clone() { return new SysState() { seed = seed, nextGauss = this.nextGauss }; }
            public override void SetSeed(int _seed) { seed = new int[] { _seed }; }
        }

        public sysRandom() { rng = new System.Random(); state = new SysState(); }
        public sysRandom(int seed) { rng = new System.Random(seed); state = new SysState(); state.SetSeed(seed); }
        public override double NextDouble() {
            return rng.NextDouble();
        }
    }

    public class hhRandom : IRandom
    {
        public class SeedConsts
        {
            /// <summary>
            /// Each start constant is one below its modulus, so SetSeed's remainders plus 1 land in
            /// [1, modulus - 1].
            /// </summary>
            public const int xStart = 30269 - 1;
            public const int yStart = 30307 - 1;
            public const int zStart = 30323 - 1;
            public const int xMul = 171;
            public const int yMul = 172;
            public const int zMul = 170;
        }

        /// <summary>
        /// State of the Wichmann-Hill generator: three seeds. Each seed is kept nonzero, because a
        /// zero seed would stay zero forever.
        /// </summary>
        public class WHState : State
        {
            public WHState() { seed = new int[3]; }
            public WHState(int x, int y, int z) { seed = new int[3] { x, y, z }; }

            public override State Clone() {
                return new WHState() {
                    seed = seed.Clone() as int[],
                    nextGauss = this.nextGauss,
                };
            }

            /// <summary>
            /// Splits the absolute seed into three parts by repeated division. Example: 100000
            /// gives remainder 9196 and quotient 3, then remainder 3 and quotient 0, then remainder
            /// 0, so the seeds become 9197, 4 and 1.
            /// </summary>
            public override void SetSeed(int _seed)
            {
                int s = (_seed < 0) ? _seed * -1 : _seed;
                s = Math.DivRem(s, SeedConsts.xStart, out seed[0]);
                s = Math.DivRem(s, SeedConsts.yStart, out seed[1]);
                s = Math.DivRem(s, SeedConsts.zStart, out seed[2]);
                seed[0]++;
                seed[1]++;
                seed[2]++;
            }

            public override string ToString(){ return seed[0].ToString()+" "+seed[1].ToString()+" "+seed[2].ToString(); }
        }


		/// <summary>
		/// An unseeded generator is seeded from the tick count, so two generators created in the
		/// same tick produce the same sequence.
		/// </summary>
		public hhRandom() : this(System.Environment.TickCount) { ; }
		public hhRandom(int _seed)
		{
            state = new WHState();
            state.SetSeed(_seed);
		}

        public override double NextDouble()
        {
            /* 
             * alg is pretty simple. given an input seed, we need to produce 3 seed values 
             * for the input seed, i'm using integer division,
             * 
                modulo returns the amount remaining after you persistently subtract xStart from the input
                                - we use this to seed x, because we need a really big number between 1-min(y,z)
                                - if we make 1 multiplication, we still have potential negative seed vals
                division returns the amount subtracted from the orginial input seed
                                - alone, its not that useful. why? if we just seeded our random function with z, then on each invocation,
                                - our seed will be reduced because we are chewing through the range each time
                                - 
                we use division to chew away at the numbers we produce, we seed our random function using the three numbers
                we can do this because we have previously seeded our random initializing our x,y,z component sread.
             */

            state.seed[0] = state.seed[0] * 171 % 30269;
            state.seed[1] = state.seed[1] * 172 % 30307;
            state.seed[2] = state.seed[2] * 170 % 30323;

            // Sum of three fractions, each in (0, 1), reduced mod 1. The products stay below about
            // 5.3 million, so the int arithmetic above doesn't overflow.
            double r = (state.seed[0] / 30269.0 + state.seed[1] / 30307.0 + state.seed[2] / 30323.0) % 1.0;
            return r;
        }

        public double Gaussian(ZendaTro.RandomExtensions.GaussianParams p) { return ZendaTro.RandomExtensions.RandomExtensions.Gaussian(this, p); }
    }
}
