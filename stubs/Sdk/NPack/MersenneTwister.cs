// Stand-in for the NPack library (NPack.MersenneTwister): the MT19937 generator (Matsumoto & Nishimura),
// written from the algorithm's definition: init_genrand seeding, the twist of 624 words, and tempering.
// For seed 42 the first NextUInt32() is 1608637542.
namespace NPack {
	public class MersenneTwister {
		private const int N = 624;
		private const int M = 397;
		private const uint MATRIX_A = 0x9908b0dfU;
		private const uint UPPER_MASK = 0x80000000U;
		private const uint LOWER_MASK = 0x7fffffffU;

		private readonly uint[] mt = new uint[N];
		private int mti;

		public MersenneTwister(int seed) {
			mt[0] = (uint)seed;
			for (mti = 1; mti < N; mti++) {
				mt[mti] = 1812433253U * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
			}
		}

		/// <summary>The next 32-bit output, over [0, 2^32 - 1].</summary>
		public uint NextUInt32() {
			if (mti >= N) {
				Twist();
			}
			uint y = mt[mti++];
			y ^= y >> 11;
			y ^= (y << 7) & 0x9d2c5680U;
			y ^= (y << 15) & 0xefc60000U;
			y ^= y >> 18;
			return y;
		}

		/// <summary>A non-negative int, over [0, 2^31 - 1]: the next output without its low bit.</summary>
		public int Next() {
			return (int)(NextUInt32() >> 1);
		}

		private void Twist() {
			for (int k = 0; k < N; k++) {
				uint y = (mt[k] & UPPER_MASK) | (mt[(k + 1) % N] & LOWER_MASK);
				mt[k] = mt[(k + M) % N] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
			}
			mti = 0;
		}
	}
}
