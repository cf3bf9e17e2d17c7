using System.Collections.Generic;
using ConfigurationConfig.Models;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// The operators stored in the database.
    /// </summary>
    public interface IUserService
    {
        bool Add(User user);

        void Delete(IEnumerable<int> userIds);

        void Delete(int? userId);

        IEnumerable<User> GetByGroupId(int? groupId);

        User GetById(int? userId);

        User GetByName(string name);

        IEnumerable<User> GetUserList(UserFilter filter);

        string GetUserName(int userId);

        bool IsExpired(int? userId);

        bool IsPreExpire(int? userId);

        bool Update(User user);
    }
}
