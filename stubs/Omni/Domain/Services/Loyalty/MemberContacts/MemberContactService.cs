// Stand-in for the maker's client framework: member log-on, accounts, passwords and points.
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;

namespace MelriVik.Omni.Domain.Services.Loyalty.MemberContacts
{
    public class MemberContactService
    {
        public Task<MemberContact> MemberContactLogonAsync(MemberRepository repository, string userName, string password, string deviceId)
        {
            return Task.Run(() => repository.ContactLogon(userName, password, deviceId));
        }

        public Task<MemberContact> MemberContactByCardIdAsync(MemberRepository repository, string cardId)
        {
            return Task.Run(() => repository.ContactGetByCardId(cardId));
        }

        /// <summary>
        /// Logs on a member registered through another log-on ("Google", "Facebook", "Apple",
        /// "Audkenni"); fails with ObjectNotFound when there is none yet.
        /// </summary>
        public Task<MemberContact> SocialLogonAsync(MemberRepository repository, string authenticator, string authenticationId)
        {
            return Task.Run(() => repository.SocialLogon(authenticator, authenticationId));
        }

        public Task<MemberContact> CreateMemberContactAsync(MemberRepository repository, MemberContact contact)
        {
            return Task.Run(() => repository.ContactCreate(contact));
        }

        public Task<MemberContact> UpdateMemberContactAsync(MemberRepository repository, MemberContact contact)
        {
            return Task.Run(() => repository.ContactUpdate(contact));
        }

        /// <summary>
        /// With an empty reset code and password, asks for a reset code to be e-mailed; with
        /// both, sets the new password.
        /// </summary>
        public Task<bool> SPGPasswordAsync(MemberRepository repository, string userName, string resetCode, string newPassword)
        {
            return Task.Run(() => repository.PasswordReset(userName, resetCode, newPassword));
        }

        public Task<long> MemberContactGetPointBalanceAsync(MemberRepository repository, string cardId)
        {
            return Task.Run(() => repository.ContactGetPointBalance(cardId));
        }

        /// <summary>
        /// The value of one point in the base currency, so an amount costs amount / rate points.
        /// </summary>
        public Task<decimal> GetPointRateAsync(MemberRepository repository)
        {
            return Task.Run(() => repository.GetPointRate());
        }
    }
}
