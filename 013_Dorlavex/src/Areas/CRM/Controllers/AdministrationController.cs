/*
 * Maintains five CRM lookup lists (call types, contact methods, job titles, payment statuses and
 * activity statuses), picked by a type string that each action switches on to reach the matching
 * set on the shared crm context. Every action calls Authorise first. PicklistSave creates or
 * renames an entry, PicklistTable lists a set, PicklistTrash deletes entries and
 * StatusSetIsDefault picks the default status. The JSON actions turn any exception, including a
 * refused authorisation, into an ExceptionResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Extensions;
using Dorlavex.Models.CRM;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Exceptions;
using CallType = Dorlavex.CRM.Entities.EFActivity_CallType;
using ContactMethod = Dorlavex.CRM.Entities.EFContact_ContactMethod;
using JobTitle = Dorlavex.CRM.Entities.EFContact_JobTitle;
using PaymentStatus = Dorlavex.CRM.Entities.EFContact_PaymentStatus;
using Status = Dorlavex.CRM.Entities.EFActivity_Status;

namespace Dorlavex.Areas.CRM.Controllers
{
	public class AdministrationController : BaseController
	{
		// UTILITY FUNCTIONS
		//================================================================================================================================================================

		void Authorise()
		{
			if (!master.User.CanAdminister("DorlavexCRM"))
				throw new Exception(Language.YouAreNotAuthorised);
		}

		// HTTP ACTION METHODS
		//================================================================================================================================================================

		public ActionResult Picklists() {
			// This call is outside any try, so a refusal here propagates instead of becoming a
			// JSON error.
			Authorise();

			ViewBag.CRM = crm;
			ViewBag.Master = master;
			return View();
		}

		/// <summary>
		/// An id of 0 adds a new entry to its set; otherwise Single loads the existing entry and
		/// throws if none matches. ID is read after SaveChanges so the client gets the saved row's
		/// ID. An unrecognised type saves nothing and echoes the given id back.
		/// </summary>
		[HttpPost]
		public JsonResult PicklistSave(string type, int id, string name, bool? isResolved) {
			try {
				Authorise();

				switch (type) {
					case "CallType": {
						var p = id != 0 ? crm.CallTypes.Single(i => i.ID == id) : new CallType(); if (id == 0) crm.CallTypes.Add(p);
						p.Name = name;
						crm.SaveChanges();
						id = p.ID;
						break;
					}
					case "ContactMethod": {
						var p = id != 0 ? crm.ContactMethods.Single(i => i.ID == id) : new ContactMethod(); if (id == 0) crm.ContactMethods.Add(p);
						p.Name = name;
						crm.SaveChanges();
						id = p.ID;
						break;
					}
					case "JobTitle": {
						var p = id != 0 ? crm.JobTitles.Single(i => i.ID == id) : new JobTitle(); if (id == 0) crm.JobTitles.Add(p);
						p.Name = name;
						crm.SaveChanges();
						id = p.ID;
						break;
					}
					case "PaymentStatus": {
						var p = id != 0 ? crm.PaymentStatus.Single(i => i.ID == id) : new PaymentStatus(); if (id == 0) crm.PaymentStatus.Add(p);
						p.Name = name;
						crm.SaveChanges();
						id = p.ID;
						break;
					}
					case "Status": {
						// Runs before any lookup, so no status, new or renamed, may be called
						// overdue. Because the name is trimmed and lower-cased, " Overdue " is
						// refused too, while a null name passes.
						if (name?.Trim().ToLower() == "overdue") return InvalidResult("Name", Language.INVALID_NAME);
						var p = id != 0 ? crm.Status.Single(i => i.ID == id) : new Status(); if (id == 0) crm.Status.Add(p);
						p.Name = name;
						// A null isResolved is stored as false.
						p.IsResolved = isResolved.GetValueOrDefault();
						crm.SaveChanges();
						id = p.ID;
						break;
					}
				}

				return Json(new { id });
			} catch (Exception exception) {
				return ExceptionResult(exception);
			}
		}

		/// <summary>
		/// Copies every row of the chosen set into an in-memory DataTable. Only Status adds
		/// IsResolved and IsDefault columns, and an unknown type yields an empty table with just ID
		/// and Name.
		/// </summary>
		public JsonResult PicklistTable(Extensions.Table.Request tableRequest, string type) {
			try {
				Authorise();

				var dt = new DataTable();
				dt.Columns.Add("ID", typeof(int));
				dt.Columns.Add("Name", typeof(string));
				
				switch (type) {
					case "CallType": {
						foreach (var i in crm.CallTypes) {
							var row = dt.NewRow();
							row["ID"] = i.ID;
							row["Name"] = i.Name;
							dt.Rows.Add(row);
						}
						break;
					}
					case "ContactMethod": {
						foreach (var i in crm.ContactMethods) {
							var row = dt.NewRow();
							row["ID"] = i.ID;
							row["Name"] = i.Name;
							dt.Rows.Add(row);
						}
						break;
					}
					case "JobTitle": {
						foreach (var i in crm.JobTitles) {
							var row = dt.NewRow();
							row["ID"] = i.ID;
							row["Name"] = i.Name;
							dt.Rows.Add(row);
						}
						break;
					}
					case "PaymentStatus": {
						foreach (var i in crm.PaymentStatus) {
							var row = dt.NewRow();
							row["ID"] = i.ID;
							row["Name"] = i.Name;
							dt.Rows.Add(row);
						}
						break;
					}
					case "Status": {
						dt.Columns.Add("IsResolved", typeof(bool));
						dt.Columns.Add("IsDefault", typeof(bool));

						foreach (var i in crm.Status) {
							var row = dt.NewRow();
							row["ID"] = i.ID;
							row["Name"] = i.Name;
							row["IsResolved"] = i.IsResolved;
							row["IsDefault"] = i.IsDefault;
							dt.Rows.Add(row);
						}
						break;
					}
				}

				var table = new Extensions.Table(dt, false) { KeyField = "ID" };
				table["ID"].IsVisible = false;
				table["Name"].Title = Language.Name;
				// The null checks let the same setup serve the types whose table lacks these
				// columns.
				if (table["IsResolved"] != null) table["IsResolved"].Title = Language.ActivityResolved;
				if (table["IsDefault"] != null) table["IsDefault"].Title = Language.IsDefault;

				return Json(table.Process(dt, tableRequest));
			} catch (Exception exception) {
				return ExceptionResult(exception);
			}
		}

		/// <summary>
		/// Removals are saved together at the end. If Single finds no row for some id, the
		/// exception skips SaveChanges, so this call writes none of the request's removals.
		/// </summary>
		[HttpPost]
		public JsonResult PicklistTrash(string type, List<int> ids) {
			try {
				Authorise();

				switch (type) {
					case "CallType": {
						foreach (var id in ids) {
							var p = crm.CallTypes.Single(i => i.ID == id);
							crm.CallTypes.Remove(p);
						}
						break;
					}
					case "ContactMethod": {
						foreach (var id in ids) {
							var p = crm.ContactMethods.Single(i => i.ID == id);
							crm.ContactMethods.Remove(p);
						}
						break;
					}
					case "JobTitle": {
						foreach (var id in ids) {
							var p = crm.JobTitles.Single(i => i.ID == id);
							crm.JobTitles.Remove(p);
						}
						break;
					}
					case "PaymentStatus": {
						foreach (var id in ids) {
							var p = crm.PaymentStatus.Single(i => i.ID == id);
							crm.PaymentStatus.Remove(p);
						}
						break;
					}
					case "Status": {
						foreach (var id in ids) {
							var p = crm.Status.Single(i => i.ID == id);
							crm.Status.Remove(p);
						}
						break;
					}
				}

				crm.SaveChanges();

				return Json(new { });
			} catch (Exception exception) {
				return ExceptionResult(exception);
			}
		}

		/// <summary>
		/// Clears IsDefault on all statuses and sets it on the chosen one in a single save: with
		/// status 1 default and id 2, status 1 becomes false and status 2 true. An unknown id
		/// throws NotFoundException before anything changes.
		/// </summary>
		[HttpPost]
		public JsonResult StatusSetIsDefault(int id) {
			try {
				Authorise();

				var status = crm.Status.Find(id);
				if (status == null) throw new NotFoundException(typeof(Status));

				foreach (var s in crm.Status)
					s.IsDefault = false;

				status.IsDefault = true;

				crm.SaveChanges();

				return Json(new { });
			} catch (Exception exception) {
				return ExceptionResult(exception);
			}
		}
	}
}
