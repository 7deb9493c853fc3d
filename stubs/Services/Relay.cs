// Stand-in for Unity Relay (Unity.Services.Relay and .Models): allocations with new ids and join
// codes recorded in a file under the system temp folder, so another game process on this machine
// can join with the code this one shows. Every task is already completed (or faulted).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Relay.Models;

namespace Unity.Services.Relay.Models
{
    public class Allocation
    {
        public Guid AllocationId { get; internal set; }
    }

    public class JoinAllocation
    {
        public Guid AllocationId { get; internal set; }
    }
}

namespace Unity.Services.Relay
{
    public class RelayServiceException : Exception
    {
        public RelayServiceException(string message) : base(message)
        {
        }
    }

    public sealed class RelayService
    {
        private const string CodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private static readonly object s_Lock = new object();
        private readonly Random m_Random = new Random(Guid.NewGuid().GetHashCode());

        public static RelayService Instance { get; } = new RelayService();

        private static string JoinCodesFile => Path.Combine(Path.GetTempPath(), "relay-stand-in-join-codes.txt");

        /// <summary>
        /// maxConnections and region are ignored here; Unity Relay uses them to limit the players
        /// and pick the allocation's region.
        /// </summary>
        public Task<Allocation> CreateAllocationAsync(int maxConnections, string region = null)
        {
            return Task.FromResult(new Allocation { AllocationId = Guid.NewGuid() });
        }

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            lock (s_Lock)
            {
                string code = new string(Enumerable.Range(0, 6).Select(_ => CodeChars[m_Random.Next(CodeChars.Length)]).ToArray());
                File.AppendAllText(JoinCodesFile, code + " " + allocationId + Environment.NewLine);
                return Task.FromResult(code);
            }
        }

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            string code = (joinCode ?? "").Trim().ToUpperInvariant();
            lock (s_Lock)
            {
                bool known = code.Length > 0 && File.Exists(JoinCodesFile)
                    && File.ReadAllLines(JoinCodesFile).Any(line => line.Split(' ')[0] == code);
                if (!known)
                {
                    return Task.FromException<JoinAllocation>(
                        new RelayServiceException("Join code not found: '" + joinCode + "'"));
                }
            }
            return Task.FromResult(new JoinAllocation { AllocationId = Guid.NewGuid() });
        }
    }
}
