/*
 * Manages invitation codes kept through an ISettingsProvider: it creates them, checks them, counts
 * their uses, lists them and cancels them. Every public method runs under one static lock, so all
 * instances in the process share it, and each read, check and write happens as one step. Before
 * any check or listing, stored invitations whose expiry time has passed are marked Expired and
 * written back. Codes are stored as 20 uppercase characters with no separators. They are shown to
 * users in dash-separated groups of four, and incoming codes are normalized back before lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Core.SettingsAccess
{
    public class InvitationSettingsAccess
    {
        /// <summary>
        /// Shape stored by the settings provider; FromSerializable converts it to the Invitation
        /// DTO returned to callers.
        /// </summary>
        public class InvitationSerializable
        {
            public string Name { get; set; }
            public string Code { get; set; }
            public DateTime Created { get; set; }
            public DateTime Expires { get; set; }
            public Boolean Expired { get; set; }
            public uint UsedCount { get; set; }
            public uint MaxUsages { get; set; }
            public Boolean Canceled { get; set; }

            public LoggedInUser CreatedBy { get; set; }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const string InvitationDefaultName = "Invitation";
        private static readonly object lockObj = new object();

        private ISettingsProvider _settingsProvider;

        public InvitationSettingsAccess(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public Invitation CreateInvitation(string name, DateTime expires, uint maxUsages, LoggedInUser createdBy)
        {
            lock (lockObj)
            {
                // Only the empty string gets the default name; null is kept as it is. Because
                // names must be unique, a second unnamed invitation is rejected by the check
                // below.
                if (name == "") name = InvitationDefaultName;

                // DateTime equality compares ticks and ignores Kind, so default(DateTime) of any
                // Kind is rejected here.
                if (expires == DateTime.SpecifyKind(default(DateTime), DateTimeKind.Utc)) throw new Exception("Expiration not set");
                if (_settingsProvider.GetInvitations().Any(inv => inv.Name == name)) throw new WelvaliaException("Invitation with this name already exists.");

                int codeLength = 20;
                InvitationSerializable ret = new InvitationSerializable
                {
                    Name = name,

                    // Characters with no per URL (/) or XML (&) special meaning 
                    Code = RandomStringGenerator.GenerateRandomString("iybndrfgejkmcpqxotuwsza".ToUpperInvariant().ToCharArray(), codeLength),

                    Created = DateTime.UtcNow,
                    Expires = expires,
                    Expired = false,

                    UsedCount = 0,
                    MaxUsages = maxUsages,

                    Canceled = false,

                    CreatedBy = createdBy
                };
                // This call marks an invitation created with a past expiry as Expired before it is
                // persisted.
                SetExpiredIfExpired(ret);

                _settingsProvider.SetInvitation(ret);

                var res = FromSerializable(ret);
                // The caller gets the grouped form, e.g. 20 characters become
                // "ABCD-EFGH-IJKL-MNOP-QRST", while the provider keeps the raw code.
                res.Code = CodeToReadableString(res.Code);
                return res;
            }
        }

        public InvitationValidResponse IsInvitationValid(string code)
        {
            code = NormalizeCode(code);

            lock (lockObj)
            {
                IReadOnlyList<InvitationSerializable> maybes = _settingsProvider.GetInvitationsByCode(code);
                maybes = SetExpiredIfExpired(maybes);

                // An unknown code yields Valid false with no permissions. A known code always
                // reports Authentication and OnPrem, even when Valid is false.
                if (maybes.Count == 0) return new InvitationValidResponse
                {
                    Valid = false,
                    Permissions = null,
                    IntegrationType = IntegrationType.None
                };

                var invitation = maybes.First();
                return new InvitationValidResponse
                {
                    Valid = IsInvitationValid(invitation),
                    Permissions = InvitationPermissions.Authentication,
                    IntegrationType = IntegrationType.OnPrem
                };
            }
        }

        public Invitation TryUseInvitation(string code)
        {
            code = NormalizeCode(code);

            lock (lockObj)
            {
                IReadOnlyList<InvitationSerializable> all = _settingsProvider.GetInvitationsByCode(code);
                all = SetExpiredIfExpired(all);
                // Several stored invitations may share a code; the first one that passes
                // validation is used.
                var maybe = all.FirstOrDefault(IsInvitationValid);
                if (maybe == null) return null;

                // Update usage counter
                maybe.UsedCount++;
                // The use count is persisted here. Once UsedCount reaches MaxUsages, the
                // invitation stops passing validation.
                _settingsProvider.SetInvitation(maybe);

                // The returned Code stays in the stored form, without dashes.
                return FromSerializable(maybe);
            }
        }

        public List<Invitation> GetInvitations()
        {
            lock (lockObj)
            {
                var ret = _settingsProvider.GetInvitations();
                ret = SetExpiredIfExpired(ret);

                var list = ret.Select(FromSerializable).ToList();
                list.ForEach(x =>
                    x.Code = CodeToReadableString(x.Code)
                );
                return list;
            }
        }

        public void CancelInvitation(string name)
        {
            lock (lockObj)
            {
                var invitation = _settingsProvider.GetInvitation(name);
                // The invitation is deep-copied before Canceled is set, and the copy is written
                // back through SetInvitation.
                invitation = CacheUtils.WillBeModified_DeepCopy(invitation);

                invitation.Canceled = true;
                SetExpiredIfExpired(invitation);

                _settingsProvider.SetInvitation(invitation);
            }
        }

        /// <summary>
        /// Copy-on-write: the list is shallow-copied only when the first newly expired item is
        /// found. That item is replaced by a deep copy, flagged, and persisted. If nothing changed,
        /// the original list is returned.
        /// </summary>
        private IReadOnlyList<InvitationSerializable> SetExpiredIfExpired(IReadOnlyList<InvitationSerializable> invitations)
        {
            List<InvitationSerializable> copy = null;

            for (int i = 0; i < invitations.Count; i++)
            {
                if (invitations[i].Expired == false && Expired(invitations[i]))
                {
                    if (copy == null) copy = CacheUtils.WillBeModified_CollectionShallowCopy(invitations);

                    copy[i] = CacheUtils.WillBeModified_DeepCopy(invitations[i]);
                    copy[i].Expired = true;
                    _settingsProvider.SetInvitation(copy[i]);
                }
            }

            return copy ?? invitations;
        }

        /// <summary>
        /// Flags the object in place without persisting it, so callers must call SetInvitation
        /// afterwards.
        /// </summary>
        private Boolean SetExpiredIfExpired(InvitationSerializable invitation)
        {
            if (invitation.Expired == false && Expired(invitation))
            {
                invitation.Expired = true;
                return true;
            }

            return false;
        }

        private static Boolean Expired(InvitationSerializable invitation)
        {
            return DateTime.UtcNow >= invitation.Expires;
        }

        private static string NormalizeCode(string code)
        {
            // Makes lookups case-insensitive and accepts codes with or without the dashes added by
            // CodeToReadableString.
            return code.ToUpperInvariant().Replace("-", "");
        }

        private static string CodeToReadableString(string code)
        {
            StringBuilder ret = new StringBuilder();
            // Add a separator every 4 characters
            for (int i = 0; i < code.Length; i++)
            {
                ret.Append(code[i]);
                // Adds a dash after every fourth character except the last one, so no trailing
                // dash appears: for 8 characters, i=3 adds a dash and i=7 does not.
                if (i % 4 == 3 && i != code.Length - 1) ret.Append('-');
            }

            return ret.ToString();
        }

        private static Boolean IsInvitationValid(InvitationSerializable invitation)
        {
            // The clock is checked as well as the Expired flag, so an invitation whose flag has
            // not been set yet is still rejected once its time has passed.
            if (DateTime.UtcNow >= invitation.Expires) return false;
            if (invitation.Expired) return false;
            // With MaxUsages 3, uses 0, 1 and 2 pass and the check fails at UsedCount 3; a
            // MaxUsages of 0 is never valid.
            if (invitation.UsedCount >= invitation.MaxUsages) return false;
            if (invitation.Canceled) return false;

            return true;
        }

        private static Invitation FromSerializable(InvitationSerializable invitation)
        {
            // CreatedBy is turned into display text through CreateAdminText, and every other field
            // is copied unchanged.
            return new Invitation
            {
                Name = invitation.Name,
                Code = invitation.Code,
                Created = invitation.Created,
                Expires = invitation.Expires,
                Expired = invitation.Expired,
                UsedCount = invitation.UsedCount,
                MaxUsages = invitation.MaxUsages,
                Canceled = invitation.Canceled,
                CreatedBy = invitation.CreatedBy.CreateAdminText()
            };
        }
    }
}
