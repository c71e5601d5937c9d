using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Users;
using Dorlavex.Query;
using Dorlavex.SharedModels;
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using Shared.Security;

namespace Dorlavex.Master.Entities
{	
	[GeneratedCode("CSharp_DbContext_Types_EF6","0")]
	public partial class EFUser : IQueryUser, IAppUser, IPasswordDetailsAndMeta, IAuthorisationUser, ILicencedUser, IUserModel, IUserCommunication
	{
		public EFUser()
		{
			this.AlertCaches = new HashSet<AlertCache>();
			this.Comments = new HashSet<Comment>();
			this.CustomViews = new HashSet<CustomView>();
			this.Dashboards = new HashSet<Dashboard>();
			this.DefinedPeriods = new HashSet<DefinedPeriod>();
			this.Favourites = new HashSet<Favourite>();
			this.LogActivities = new HashSet<LogActivity>();
			this.LogRecents = new HashSet<LogRecent>();
			this.Offlines = new HashSet<Offline>();
			this.Sessions = new HashSet<Session>();
			this.Settings = new HashSet<EFSetting>();
			this.Subscribes = new HashSet<EFSubscribe>();
			this.UserDashboards = new HashSet<UserDashboard>();
			this.UserDatabases = new HashSet<EFUserDatabase>();
			this.UserFavourites = new HashSet<UserFavourite>();
			this.UserFolders = new HashSet<UserFolder>();
			this.UserMeasureFormattings = new HashSet<UserMeasureFormatting>();
			this.CustomActions = new HashSet<EFCustomAction>();
			this.Solutions = new HashSet<EFSolution>();
			this.Versions = new HashSet<EFVersion>();
			this.UserNotifications = new HashSet<EFUserNotification>();
			this.OwnedDatabases = new HashSet<EFDatabase>();
			this.Bookmarks = new HashSet<EFBookmark>();
			this.DorlavexConnectVersions = new HashSet<EFDorlavexConnectVersion>();
			this.Presentations = new HashSet<EFPresentation>();
			this.CellComments = new HashSet<EFCellComment>();
			this.DorlavexConnects = new HashSet<EFDorlavexConnect>();
		}
	
		public int ID { get; set; }
		public string UserName_WithoutTrim { get; set; }
		public string Grouping { get; set; }
		public string Password { get; set; }
		public Nullable<int> SelectionFaveID { get; set; }
		public Nullable<System.DateTime> LastPasswordChange { get; set; }
		public string Timezone { get; set; }
		public string Email { get; set; }
		public string GroupName { get; set; }
		public System.DateTime ModifiedOn { get; set; }
		public bool IsLDAPAuthenticated { get; set; }
		public string Mobile { get; set; }
		public string Name { get; set; }
		public string Phone { get; set; }
		public Nullable<int> ProfileID { get; set; }
		public string Territory { get; set; }
		public string WindowsName { get; set; }
		public bool ShowSplash { get; set; }
		public Nullable<int> HomeDashboardID { get; set; }
		public int FailedLoginAttempts { get; set; }
		public Nullable<System.DateTime> NextLoginAttempt { get; set; }
		public bool IsLocked { get; set; }
		public string DorlavexLicence { get; set; }
		public string Team { get; set; }
		public string CRMRestriction { get; set; }
		public bool CRMLicence { get; set; }
		public bool RebatesLicence { get; set; }
		public Nullable<System.TimeSpan> CRMEmailMyAgenda { get; set; }
		public bool CRMEmailNotifications { get; set; }
		public Nullable<System.DateTime> CRMAgendaNextRun { get; set; }
		public bool NotifyBuildFailures { get; set; }
		public bool NotifySyncFailures { get; set; }
		public string Salt { get; set; }
		public string HashScheme { get; set; }
		public Nullable<System.DateTime> LastLogin { get; set; }
		public bool IsTemplate { get; set; }
		public bool IsSSOAuthenticated { get; set; }
		public System.Guid GlobalID { get; set; }
		public virtual ICollection<AlertCache> AlertCaches { get; set; }
		public virtual ICollection<Comment> Comments { get; set; }
		public virtual ICollection<CustomView> CustomViews { get; set; }
		public virtual ICollection<Dashboard> Dashboards { get; set; }
		public virtual ICollection<DefinedPeriod> DefinedPeriods { get; set; }
		public virtual ICollection<Favourite> Favourites { get; set; }
		public virtual ICollection<LogActivity> LogActivities { get; set; }
		public virtual ICollection<LogRecent> LogRecents { get; set; }
		public virtual ICollection<Offline> Offlines { get; set; }
		public virtual Profile Profile { get; set; }
		public virtual ICollection<Session> Sessions { get; set; }
		public virtual ICollection<EFSetting> Settings { get; set; }
		public virtual ICollection<EFSubscribe> Subscribes { get; set; }
		public virtual ICollection<UserDashboard> UserDashboards { get; set; }
		public virtual ICollection<EFUserDatabase> UserDatabases { get; set; }
		public virtual ICollection<UserFavourite> UserFavourites { get; set; }
		public virtual ICollection<UserFolder> UserFolders { get; set; }
		public virtual ICollection<UserMeasureFormatting> UserMeasureFormattings { get; set; }
		public virtual ICollection<EFCustomAction> CustomActions { get; set; }
		public virtual ICollection<EFSolution> Solutions { get; set; }
		public virtual ICollection<EFVersion> Versions { get; set; }
		public virtual ICollection<EFUserNotification> UserNotifications { get; set; }
		public virtual ICollection<EFDatabase> OwnedDatabases { get; set; }
		public virtual ICollection<EFBookmark> Bookmarks { get; set; }
		public virtual ICollection<EFDorlavexConnectVersion> DorlavexConnectVersions { get; set; }
		public virtual ICollection<EFPresentation> Presentations { get; set; }
		public virtual ICollection<EFCellComment> CellComments { get; set; }
		public virtual ICollection<EFDorlavexConnect> DorlavexConnects { get; set; }

		#region Dorlavex extentions
		string IUserModel.Group
		{
			get { return GroupName; }
			set { GroupName = value; }
		}

		public string HashedPassword
		{
			get => Password;
			set => Password = value;
		}

		public TimeZoneInfo TimeZoneInfo => Shared.Utilities.TimeZoneInfoFromIanaZoneID(TimezoneOrDefault);

		public string TimezoneOrDefault
		{
			get
			{	
				if (string.IsNullOrWhiteSpace(Timezone)) return "UTC";
				return Timezone;
			}
		}
		/// <summary> The original Username property is unfortuntely assigned to a utf32 char(50) column, therefore context needs
		/// to deal with the trimming. Model should reference this to consume a trimmed version</summary>
		public string Username
		{
			get => UserName_WithoutTrim?.Trim();
			set => UserName_WithoutTrim = value;
		}

		/// <see cref="IsSuperUser"/>
		/// <remarks>Implement any rule changes!</remarks>
		public bool IsPrivilegedUser()
		{
			return Dorlavex.Master.Models.Users.IsPrivilegedUser.Check((IAuthorisationUser)this);
		}
		
		/// <see cref="IsPrivilegedUser"/>
		public bool IsSuperUser()
		{
			return IsDorlavexSuperUser.Check(this);
		}

		public IQueryable<Dashboard> AllDashboards
		{
			get
			{
				return Dashboards.AsQueryable()
					.Union(UserDashboards.AsQueryable().Select(_ => _.Dashboard))
					.Union(UserFolders.AsQueryable().SelectMany(_ => _.Folder.Dashboards))
					.Distinct();
			}
		}
		
		internal static Expression<Func<EFUser, bool>> IsNotSuperUserLinq() { return u => u.UserName_WithoutTrim.Trim().ToLower() != "dorlavex"; }
        public static Expression<Func<EFUser, bool>> IsNotSuperUserOrPartnerUserLinq() { return u => u.UserName_WithoutTrim.Trim().ToLower() != "dorlavex" && u.DorlavexLicence != "Partner"; }

        internal static Expression<Func<EFUser, bool>> IsLicenceAllocatedUserLinq() { return u => u.UserName_WithoutTrim.Trim().ToLower() != "dorlavex" && u.DorlavexLicence != "Partner" && !u.IsTemplate; }

        internal void DeletePersonalRelatedEntities(params IUserPurgeable[] entityContexts)
		{
			foreach (var c in entityContexts)
			{
				c.PurgeForUser(this);
			}
		}

		internal void TransferAssociations(
			EFUser operationUser,
			EFUser superUser,
			IUserTransferrable dashboards,
			IUserTransferrable databases,
			IUserTransferrable solutions,
			IUserTransferrable presentations)
		{
			dashboards.Transfer(this, operationUser);
			presentations.Transfer(this, operationUser);
			databases.Transfer(this, superUser);
			solutions.Transfer(this, superUser);
		}
		#endregion
	}
	
}
