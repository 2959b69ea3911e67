using System;


namespace Elnevex.SigNETPro.Business.Entity
{
    /// <summary>
    /// Plain mutable holder with no validation: each property reads and writes its backing field
    /// directly, so any value is accepted, including null, zero or equal IDs.
    /// </summary>
    public class ConfigHolder
    {
        /// <summary>
        /// Keeps the array reference it is given, not a copy, so later changes to the caller's
        /// array show through DiffGram.
        /// </summary>
        private byte[] _diffGram;
        /// <summary>
        /// Both IDs stay 0 until set; nothing links previous to current.
        /// </summary>
        private int _previousConfigurationUid;
        private int _currentConfigurationUid;
        /// <summary>
        /// Holds DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _diffTime;


        /// <summary>
        /// Diff Gram
        /// </summary>
        public byte[] DiffGram
        {
            get { return _diffGram; }
            set { _diffGram = value; }
        }

        /// <summary>
        /// DiffTime
        /// </summary>
        public DateTime DiffTime
        {
            get { return _diffTime; }
            set { _diffTime = value; }
        }

        /// <summary>
        /// Preveious Configuration UID
        /// </summary>
        public int PreviousConfigurationUid
        {
            get { return _previousConfigurationUid; }
            set { _previousConfigurationUid = value; }
        }

        /// <summary>
        /// Current Configuration UID
        /// </summary>
        public int CurrentConfigurationUid
        {
            get { return _currentConfigurationUid; }
            set { _currentConfigurationUid = value; }
        }
    }
}
