// Stand-in for the commerce web service: members, their log-ons, passwords, cards and points.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;

namespace CommerceService
{
    public partial class Commerce
    {
        private readonly List<Member> members = new List<Member>();
        private readonly Dictionary<string, string> resetCodes = new Dictionary<string, string>();
        private int memberCount;
        private long lastCard = 10000000;

        /// <summary>
        /// A member as kept here: the contact (without its password) and the password.
        /// </summary>
        public class Member
        {
            public MemberContact Contact { get; set; }
            public string Password { get; set; }
            public string CardId => Contact.Cards.First().Id;
        }

        /// <summary>
        /// The password reset code last made for the user (by user name or e-mail), or null.
        /// </summary>
        public string ResetCodeOf(string userName)
        {
            var member = members.FirstOrDefault(x => Same(x.Contact.UserName, userName) || Same(x.Contact.Email, userName));
            return member != null && resetCodes.TryGetValue(member.Contact.Id, out var code) ? code : null;
        }

        /// <summary>
        /// The name of the member with this phone number, or null.
        /// </summary>
        public string NameOfPhone(string phone)
            => members.FirstOrDefault(x => x.Contact.Addresses.Any(a => Audkenni.Digits(a.CellPhoneNumber) == Audkenni.Digits(phone)))?.Contact.Name;

        private Member AddMember(MemberContact contact, string password, string cardId, long points)
        {
            string number = (++memberCount).ToString("D5", CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(cardId))
            {
                do
                {
                    cardId = (++lastCard).ToString(CultureInfo.InvariantCulture);
                }
                while (FindCard(cardId) != null);
            }

            contact.Id = "MC" + number;
            contact.Password = null;
            contact.Account = new Account { Id = "AC" + number, PointBalance = points };
            contact.Cards = new List<Card> { new Card { Id = cardId } };
            var member = new Member { Contact = contact, Password = password };
            members.Add(member);
            return member;
        }

        private Member FindCard(string cardId) => string.IsNullOrEmpty(cardId) ? null : members.FirstOrDefault(x => x.Contact.Cards.Any(c => c.Id == cardId));

        private Member Card(string cardId) => FindCard(cardId) ?? throw Fail(StatusCode.AccountNotFound, "No member has the card " + cardId);

        /// <summary>
        /// The contact as the app gets it: with its shopping lists and its purchases (without
        /// their lines), never with the password.
        /// </summary>
        private MemberContact Answer(Member member)
        {
            var contact = Copy(member.Contact);
            contact.OneLists = ListsOf(member.CardId, ListType.Wish, true);
            contact.SalesEntries = orders.Where(x => x.CardId == member.CardId).Select(x => Summary(x.Entry)).ToList();
            return contact;
        }

        private MemberContact Logon(string user, string password)
        {
            var member = members.FirstOrDefault(x => Same(x.Contact.UserName, user)) ?? throw Fail(StatusCode.AccountNotFound, "No member has the user name " + user);
            FailIf(member.Password != password, StatusCode.AuthenticationFailed, "The password is wrong for " + user);

            return Answer(member);
        }

        private MemberContact SocialLogon(string authenticator, string authId)
        {
            var member = members.FirstOrDefault(x => Same(x.Contact.Authenticator, authenticator) && !string.IsNullOrEmpty(authId) && x.Contact.AuthenticationId == authId);
            return member != null ? Answer(member) : throw Fail(StatusCode.ObjectNotFound, "No member has logged on with " + authenticator + " id " + authId);
        }

        /// <summary>
        /// A new member with a new card: with a user name and password, or with another log-on
        /// (authenticator and its id). User names and e-mail addresses are unique.
        /// </summary>
        private MemberContact ContactCreate(MemberContact contact)
        {
            FailIf(contact == null, StatusCode.Error, "No contact was sent");

            bool social = !string.IsNullOrEmpty(contact.Authenticator) && !string.IsNullOrEmpty(contact.AuthenticationId);
            FailIf(social && members.Any(x => Same(x.Contact.Authenticator, contact.Authenticator) && x.Contact.AuthenticationId == contact.AuthenticationId),
                StatusCode.UserNameExists, "A member already logs on with this " + contact.Authenticator + " id");
            FailIf(!social && string.IsNullOrWhiteSpace(contact.UserName), StatusCode.UserNameInvalid, "A user name is needed");
            FailIf(!social && string.IsNullOrEmpty(contact.Password), StatusCode.Error, "A password is needed");
            FailIf(!string.IsNullOrWhiteSpace(contact.UserName) && members.Any(x => Same(x.Contact.UserName, contact.UserName)),
                StatusCode.UserNameExists, "The user name " + contact.UserName?.Trim() + " is taken");

            CheckEmail(contact.Email, null);
            var created = new MemberContact
            {
                UserName = string.IsNullOrWhiteSpace(contact.UserName) ? null : contact.UserName.Trim(),
                Email = contact.Email.Trim(),
                FirstName = contact.FirstName,
                Name = contact.Name,
                Authenticator = social ? contact.Authenticator : null,
                AuthenticationId = social ? contact.AuthenticationId : null,
                SendReceiptByEMail = contact.SendReceiptByEMail,
                Addresses = contact.Addresses ?? new List<Address>()
            };
            return Answer(AddMember(created, contact.Password, null, 0));
        }

        /// <summary>
        /// An e-mail address is needed, well formed, and no other member's.
        /// </summary>
        private void CheckEmail(string email, Member owner)
        {
            FailIf(string.IsNullOrWhiteSpace(email), StatusCode.EmailInvalid, "An e-mail address is needed");
            FailIf(!MailAddress.TryCreate(email.Trim(), out var address) || address.Address != email.Trim(), StatusCode.EmailInvalid, email + " is not an e-mail address");
            FailIf(members.Any(x => x != owner && Same(x.Contact.Email, email)), StatusCode.EmailExist, "The e-mail address " + email.Trim() + " belongs to another member");
        }

        /// <summary>
        /// Changes the member's name, e-mail, receipt choice and addresses; user name, cards,
        /// points and password stay.
        /// </summary>
        private MemberContact ContactUpdate(MemberContact contact)
        {
            var member = members.FirstOrDefault(x => x.Contact.Id == contact?.Id)
                ?? FindCard(contact?.Cards?.FirstOrDefault()?.Id)
                ?? throw Fail(StatusCode.AccountNotFound, "No member has the id " + contact?.Id);
            if (!string.IsNullOrWhiteSpace(contact.Email))
            {
                CheckEmail(contact.Email, member);
                member.Contact.Email = contact.Email.Trim();
            }

            member.Contact.Name = contact.Name ?? member.Contact.Name;
            member.Contact.FirstName = contact.FirstName ?? member.Contact.FirstName;
            member.Contact.SendReceiptByEMail = contact.SendReceiptByEMail;
            if (contact.Addresses != null && contact.Addresses.Count > 0)
            {
                member.Contact.Addresses = contact.Addresses;
            }

            return Answer(member);
        }

        /// <summary>
        /// Without code and password: makes a reset code, keeps it and prints it (the e-mail it
        /// would be sent by). With the code and a new password: sets the password; the code
        /// works once.
        /// </summary>
        private bool PasswordReset(string userName, string resetCode, string newPassword)
        {
            var member = members.FirstOrDefault(x => Same(x.Contact.UserName, userName) || Same(x.Contact.Email, userName))
                ?? throw Fail(StatusCode.AccountNotFound, "No member has the user name " + userName);
            if (string.IsNullOrEmpty(resetCode) && string.IsNullOrEmpty(newPassword))
            {
                string code = Random.Shared.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
                resetCodes[member.Contact.Id] = code;
                Console.WriteLine("reset code for " + (member.Contact.UserName ?? userName) + ": " + code);
                return true;
            }

            FailIf(!resetCodes.TryGetValue(member.Contact.Id, out var kept) || kept != resetCode?.Trim(), StatusCode.Error, "The reset code is wrong or has been used");
            FailIf(string.IsNullOrEmpty(newPassword), StatusCode.Error, "A new password is needed");

            member.Password = newPassword;
            resetCodes.Remove(member.Contact.Id);
            return true;
        }
    }
}
