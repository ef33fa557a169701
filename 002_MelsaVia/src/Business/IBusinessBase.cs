/*
 * Declares the business operations for changing a user's password and for deleting recording plans
 * by their ids.
 */
using System.Collections.Generic;

namespace MelsaVia.Business
{
    public interface IBusinessBase
    {
        bool UpdateUser(string userName, string oldPassWord, string newPassWord);

        /// <summary>
        ///     删除录像计划
        /// </summary>
        string DeleteCameraPlans(IEnumerable<int> deleteIds);
    }
}
