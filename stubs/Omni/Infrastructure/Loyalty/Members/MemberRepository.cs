// Stand-in for the maker's client framework: the service calls for members (accounts, log-on, points).
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;

namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members
{
    public class MemberRepository : BaseRepository
    {
        /// <summary>
        /// Fails with AuthenticationFailed for a wrong user name or password.
        /// </summary>
        public MemberContact ContactLogon(string user, string password, string deviceId)
        {
            return PostData<MemberContact>(new { user, password, deviceId }, "ContactLogon");
        }

        public MemberContact ContactGetByCardId(string cardId)
        {
            return PostData<MemberContact>(new { cardId }, "ContactGetByCardId");
        }

        /// <summary>
        /// Fails with ObjectNotFound when no member is registered for that log-on yet.
        /// </summary>
        public MemberContact SocialLogon(string authenticator, string authId)
        {
            return PostData<MemberContact>(new { authenticator, authId }, "SocialLogon");
        }

        public MemberContact ContactCreate(MemberContact contact)
        {
            return PostData<MemberContact>(new { contact }, "ContactCreate");
        }

        public MemberContact ContactUpdate(MemberContact contact)
        {
            return PostData<MemberContact>(new { contact }, "ContactUpdate");
        }

        /// <summary>
        /// With an empty reset code and password the service sends a reset code to the user's
        /// e-mail; with both it sets the new password.
        /// </summary>
        public bool PasswordReset(string userName, string resetCode, string newPassword)
        {
            return PostData<bool>(new { userName, resetCode, newPassword }, "PasswordReset");
        }

        public long ContactGetPointBalance(string cardId)
        {
            return PostData<long>(new { cardId }, "ContactGetPointBalance");
        }

        /// <summary>
        /// The value of one loyalty point in the base currency.
        /// </summary>
        public decimal GetPointRate()
        {
            return PostData<decimal>(new { }, "GetPointRate");
        }
    }
}
