// The poller that keeps the employees and terminal functions sent to the terminals (the containers the terminals read).
namespace LanvoTo.Component.CC3
{
    using System;
    using System.Linq;
    using LanvoTo.WebTime.Bocif;
    using PRITANEX.Logger;

    /// <summary>
    /// Created when the listener starts: reads the terminal register's contract groups at once and
    /// then every CC3Service.PollInterval milliseconds, filling contractContainer (the reason groups
    /// as terminal functions) and employeeContainer (the employees allowed on the terminal).
    /// </summary>
    public class Sender
    {
        private static Sender instance;
        private static Log logger = LogHandler.CreateLogger("cc3");

        public EmployeeContainer employeeContainer;
        public ContractContainer contractContainer;

        private System.Timers.Timer pollTimer;
        private readonly object pollLock = new object();

        public Sender()
        {
            employeeContainer = new EmployeeContainer();
            contractContainer = new ContractContainer();
            instance = this;
            Poll();
            pollTimer = new System.Timers.Timer(CC3Service.PollInterval);
            pollTimer.Elapsed += (s, e) => Poll();
            pollTimer.Start();
        }

        public static Sender Get()
        {
            return instance;
        }

        /// <summary>
        /// One round: the contract groups of the register's terminal, their reason groups as the
        /// terminal-function list, and their resource memberships as the employee list.
        /// </summary>
        public void Poll()
        {
            lock (pollLock)
            {
                try
                {
                    TimeRTerminal terminal = CC3Service.TimerService.GetAnyTerminal(OrganizationIdentifier.Default, ViewPeriod.Now, true);
                    if (terminal == null || terminal.ContractGroups == null)
                    {
                        return;
                    }

                    ContractContainer contracts = new ContractContainer();
                    contracts.AddContractRange(terminal.ContractGroups);
                    contracts.CreateReasonGroups();
                    if (!contracts.VerifyReasonGroups())
                    {
                        logger.Warn("Too many start, stop or project reason groups in the terminal contracts.");
                    }
                    contracts.CreateTermFuncList();
                    contractContainer = contracts;

                    LanvoTo.WebTime.Bocif.ResourceMembership[] resources = terminal.ContractGroups
                        .Where(g => g.Resources != null)
                        .SelectMany(g => g.Resources)
                        .ToArray();
                    employeeContainer.PreUpdate();
                    employeeContainer.Update(resources, null);
                    employeeContainer.PostUpdate(false);
                }
                catch (Exception e)
                {
                    logger.Error("Polling the terminal employees and contracts failed", e);
                }
            }
        }
    }
}
