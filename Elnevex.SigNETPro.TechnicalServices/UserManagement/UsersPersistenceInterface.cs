/*
 * Declares the storage contract for users: loading all users keyed by int ID, and saving, adding
 * and deleting one.
 */
using System.Collections.Generic;

namespace Elnevex.SigNETPro.TechnicalServices.UserManagement
{
    interface UsersPersistenceInterface
    {
        Dictionary<int, User> loadUsers();
        bool saveExistingUser(User user);
        bool saveNewUser(User user);
        bool deleteUser(int userID);
    }
}
