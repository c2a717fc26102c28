namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Represents an abstract JobPd
    /// </summary>
    public abstract class JobPd : Job
    {

        /// <summary>
        /// Constructor, inherits base constructor
        /// </summary>
        public JobPd()
            : base()
        {
        }
    }
}
