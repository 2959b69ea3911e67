/*
 * Holds one user of the parameter server as a plain object with settable properties. The full
 * constructor fills every property except PasswordChangeDate and LoggedIn, which keep their
 * defaults (DateTime.MinValue and false) until they are set.
 */
using System;

namespace Elnevex.SigNETPro.TechnicalServices.UserManagement
{
    /// <summary>
    /// A user of the parameter server as the [User] table stores it.
    /// </summary>
    public class User
    {
        /// <summary>
        /// User is the only value, so every user has the same type.
        /// </summary>
        public enum userTypes
        {
            User
        }

        /// <summary>
        /// Leaves every property at its default: null strings, 0, false and DateTime.MinValue.
        /// </summary>
        public User()
        {
        }

        public User(int userID, string userName, string password, bool active, userTypes type, DateTime validFrom, DateTime validTo, string fullName, string title, string department, string contactNo, string email, string notes)
        {
            UserID = userID;
            UserName = userName;
            Password = password;
            Active = active;
            Type = type;
            ValidFrom = validFrom;
            ValidTo = validTo;
            FullName = fullName;
            Title = title;
            Department = department;
            ContactNo = contactNo;
            Email = email;
            Notes = notes;
        }

        public int UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool Active { get; set; }
        public userTypes Type { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public string FullName { get; set; }
        public string Title { get; set; }
        public string Department { get; set; }
        public string ContactNo { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public DateTime PasswordChangeDate { get; set; }
        public bool LoggedIn { get; set; }
    }
}
