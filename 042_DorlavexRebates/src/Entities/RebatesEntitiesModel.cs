/*
 * Builds the Entity Framework model for the rebate entities by hand: table names, keys that
 * convention would not find, keys the database does not generate, and the relationships with their
 * foreign key columns. Every rebates query and save follows this mapping, so a change here must
 * still match the existing tables and columns. Navigations that have no matching key column are
 * ignored, so that Entity Framework neither invents columns for them nor fails on them.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace Dorlavex.Rebates.Entities
{
    /// <summary>
    /// Code-first mapping of the rebate entities onto the RBT tables of the rebates database, under
    /// the table and column names the rebates SQL uses (see the DorlavexRebates create script).
    /// </summary>
    public static class RebatesEntitiesModel
    {
        public static void Configure(DbModelBuilder modelBuilder)
        {
            // Tables carry the entity names (RBTMasterHeader, not RBTMasterHeaders); only the
            // transaction tables are plural.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // The key is AuditLogID, which convention would not pick up, because it looks only for
            // ID or the type name followed by ID.
            modelBuilder.Entity<RBTAuditLog>().HasKey(a => a.AuditLogID);

            // These three keys are not identity columns, so every insert must set them; without
            // this, Entity Framework would leave the key out of the insert and expect the database
            // to fill it.
            modelBuilder.Entity<RBTBracketPeriod>().Property(p => p.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<RBTCalculationMethod>().Property(m => m.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<RBTMapping>().Property(m => m.ID).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            // A master detail has at most one bracket header, keyed by the detail's ID.
            var bracketHeader = modelBuilder.Entity<RBTBracketHeader>();
            // Shared primary key: the header's key is also its link to the master detail.
            bracketHeader.HasKey(h => h.MasterDetailID);
            // Required on the header side and optional on the detail side: a detail may have no
            // bracket header, but a header cannot exist without its detail.
            bracketHeader.HasRequired(h => h.RBTMasterDetail).WithOptional(d => d.RBTBracketHeader);
            bracketHeader.HasRequired(h => h.RBTBracketPeriod).WithMany(p => p.RBTBracketHeaders).HasForeignKey(h => h.BracketPeriodID);
            bracketHeader.HasRequired(h => h.RBTCalculationMethod).WithMany(m => m.RBTBracketHeaders).HasForeignKey(h => h.CalculationMethodID);
            bracketHeader.HasRequired(h => h.BracketBasis).WithMany(m => m.RBTBracketHeaders).HasForeignKey(h => h.BracketBasisID);
            // This is the header's only optional link, so SeasonalCalendarID may be null.
            bracketHeader.HasOptional(h => h.RBTSeasonalCalendar).WithMany(c => c.RBTBracketHeaders).HasForeignKey(h => h.SeasonalCalendarID);

            // Bracket details find their header through MasterDetailID, which is the header's key.
            modelBuilder.Entity<RBTBracketDetail>().HasRequired(d => d.RBTBracketHeader).WithMany(h => h.RBTBracketDetails).HasForeignKey(d => d.MasterDetailID);

            var calculation = modelBuilder.Entity<RBTCalculation>();
            calculation.HasRequired(c => c.RBTSetup).WithMany(s => s.RBTCalculations).HasForeignKey(c => c.SetupID);
            // Both transaction tables, the calculation master headers and the calculation logs
            // hang off a calculation through its CalculationID column.
            calculation.HasMany(c => c.RBTUnpostedTransactions).WithRequired(t => t.RBTCalculation).HasForeignKey(t => t.CalculationID);
            calculation.HasMany(c => c.RBTPostedTransactions).WithRequired(t => t.RBTCalculation).HasForeignKey(t => t.CalculationID);
            calculation.HasMany(c => c.RBTCalculationMasterHeaders).WithRequired(h => h.RBTCalculation).HasForeignKey(h => h.CalculationID);
            calculation.HasMany(c => c.RBTCalculationLogs).WithRequired(l => l.RBTCalculation).HasForeignKey(l => l.CalculationID);

            modelBuilder.Entity<RBTCalculationMasterHeader>().HasRequired(c => c.RBTMasterHeader).WithMany(h => h.RBTCalculationMasterHeaders).HasForeignKey(c => c.MasterHeaderID);
            // A calculation log may belong to no master header.
            modelBuilder.Entity<RBTCalculationLog>().HasOptional(l => l.RBTMasterHeader).WithMany(h => h.RBTCalculationLogs).HasForeignKey(l => l.MasterHeaderID);

            modelBuilder.Entity<RBTColorCoding>().HasRequired(c => c.RBTSetup).WithMany(s => s.RBTColorCodings).HasForeignKey(c => c.SetupID);

            var group = modelBuilder.Entity<RBTGroup>();
            group.HasRequired(g => g.RBTSetup).WithMany(s => s.RBTGroups).HasForeignKey(g => g.SetupID);
            // Many-to-many through the RBTMasterHeaderGroup join table. GroupContext.Delete clears
            // this collection, so only the join rows go when a group is removed.
            group.HasMany(g => g.RBTMasterHeaders).WithMany(h => h.RBTGroups).Map(m => m.ToTable("RBTMasterHeaderGroup").MapLeftKey("GroupID").MapRightKey("MasterHeaderID"));

            var masterHeader = modelBuilder.Entity<RBTMasterHeader>();
            masterHeader.HasRequired(h => h.RBTSetup).WithMany(s => s.RBTMasterHeaders).HasForeignKey(h => h.SetupID);
            masterHeader.HasRequired(h => h.CalculationBasedOn).WithMany(m => m.RBTMasterHeaders).HasForeignKey(h => h.CalculationBasedOnID);
            // Self-reference: a header may point at another header through
            // AlternateBracketMasterHeaderID, and that header then lists it among its Children.
            masterHeader.HasOptional(h => h.Parent).WithMany(h => h.Children).HasForeignKey(h => h.AlternateBracketMasterHeaderID);
            masterHeader.HasMany(h => h.RBTMasterDetails).WithRequired(d => d.RBTMasterHeader).HasForeignKey(d => d.MasterHeaderID);
            masterHeader.HasMany(h => h.RBTMasterAttachments).WithRequired(a => a.RBTMasterHeader).HasForeignKey(a => a.MasterHeaderID);
            masterHeader.HasMany(h => h.RBTMasterRestrictExcludes).WithRequired(e => e.RBTMasterHeader).HasForeignKey(e => e.MasterHeaderID);
            masterHeader.HasMany(h => h.RBTMasterRestrictIncludes).WithRequired(i => i.RBTMasterHeader).HasForeignKey(i => i.MasterHeaderID);

            modelBuilder.Entity<RBTMasterDetail>().HasOptional(d => d.BasedOn).WithMany(m => m.RBTMasterDetails).HasForeignKey(d => d.BasedOnID);
            // Required, so each restriction row must reference a mapping; the exclusion and
            // inclusion contexts read the dimension name from it.
            modelBuilder.Entity<RBTMasterRestrictExclude>().HasRequired(e => e.RestrictBasedOn).WithMany(m => m.RBTMasterRestrictExcludes).HasForeignKey(e => e.RestrictBasedOnID);
            modelBuilder.Entity<RBTMasterRestrictInclude>().HasRequired(i => i.RestrictBasedOn).WithMany(m => m.RBTMasterRestrictIncludes).HasForeignKey(i => i.RestrictBasedOnID);

            var posted = modelBuilder.Entity<RBTPostedTransaction>();
            // The two transaction tables keep plural names, which are given here by hand because
            // the pluralising convention was removed.
            posted.ToTable("RBTPostedTransactions");
            // The key is PostedID, not ID; the unposted table likewise uses UnpostedID.
            posted.HasKey(t => t.PostedID);

            var unposted = modelBuilder.Entity<RBTUnpostedTransaction>();
            unposted.ToTable("RBTUnpostedTransactions");
            unposted.HasKey(t => t.UnpostedID);

            // A schedule's database builds reference it through ScheduleID.
            modelBuilder.Entity<RBTScheduleDatabaseBuild>().HasRequired(b => b.RBTSchedule).WithMany(s => s.RBTScheduleDatabaseBuilds).HasForeignKey(b => b.ScheduleID);

            // The calculation mappings of a setup, each paired with its collection on RBTMapping.
            var setup = modelBuilder.Entity<RBTSetup>();
            setup.HasOptional(s => s.RBTSchedule).WithMany(s => s.RBTSetups).HasForeignKey(s => s.ScheduleID);
            // RBTMapping has six setup collections, one for each role here. Entity Framework
            // cannot pair several relationships between the same two types by convention, so each
            // one is given its own collection and key column.
            setup.HasOptional(s => s.PayableCalculationBaseScalar).WithMany(m => m.RBTSetups).HasForeignKey(s => s.PayableCalculationBaseScalarID);
            setup.HasOptional(s => s.PayableCalculationQTYScalar).WithMany(m => m.RBTSetups1).HasForeignKey(s => s.PayableCalculationQTYScalarID);
            setup.HasOptional(s => s.PayableCalculationStream).WithMany(m => m.RBTSetups2).HasForeignKey(s => s.PayableCalculationStreamID);
            setup.HasOptional(s => s.ReceivableCalculationBaseScalar).WithMany(m => m.RBTSetups3).HasForeignKey(s => s.ReceivableCalculationBaseScalarID);
            setup.HasOptional(s => s.ReceivableCalculationQTYScalar).WithMany(m => m.RBTSetups4).HasForeignKey(s => s.ReceivableCalculationQTYScalarID);
            setup.HasOptional(s => s.ReceivableCalculationStream).WithMany(m => m.RBTSetups5).HasForeignKey(s => s.ReceivableCalculationStreamID);
            // These navigations have no key column of the mapping's type in RBTSetup; the integer
            // columns beside them (TransactionTable, DimensionPathID, HierarchyID...) stay plain
            // values.
            setup.Ignore(s => s.TransactionTableMapping);
            setup.Ignore(s => s.DimensionPathMapping);
            setup.Ignore(s => s.HierarchyMapping);
            setup.Ignore(s => s.FilterDataSpace);
            setup.Ignore(s => s.DimensionPath2);
            // RBTMappings, RBTSetup1 and RBTSetup2 are left out of the model as well, so they are
            // never loaded or saved.
            setup.Ignore(s => s.RBTMappings);
            setup.Ignore(s => s.RBTSetup1);
            setup.Ignore(s => s.RBTSetup2);
        }
    }
}
