/*
 * Holds the IRandom.State returned by p.r.GetState() when constructed from ApiParams.
 */
using dortelor.tech;

namespace ZendaTro
{
	public class ApiParamsSnapshot
	{
		public dortelor.tech.IRandom.State randomState;

		public ApiParamsSnapshot() {}

		public ApiParamsSnapshot( ApiParams p)
		{
			randomState = p.r.GetState();
		}
	}
}
