/*
 * Wraps a User for binding. Balance reads and writes the user's balance and notifies on each set.
 * DateView shows the licence end date after "До".
 */
using NORDATIX.Program.Models.Users;
using System.Windows;

namespace NORDATIX.Program.ViewModels
{
    internal class UserViewModel : ViewModelBase
    {
        public User User { get; }

        public decimal Balance { 
            get => User.Balance; 
            set 
            { 
                User.Balance = value;
                RaisePropertyChanged(nameof(Balance));
            } 
        }

        /// <summary>
        /// "d" formats the date with the current culture's short date pattern.
        /// </summary>
        public string DateView => $"До {User.End_license_date:d}";

        public UserViewModel(User user)
        {
            User = user;
        }
    }
}
