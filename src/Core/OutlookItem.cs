/*
 * Wraps one Outlook item row read through an ADODB Recordset, keeping its message class, entry ID
 * and store ID. The constructor classifies the row from its MessageClass. GetName later reads
 * type-specific fields from a recordset to build a file-name-style name and a subject, strips
 * disallowed characters, and appends a number until the name is absent from the given dictionary.
 * Name stays null until GetName runs. GetObjectItem fetches the full item through the shared
 * OutlookManager instance by entry and store ID.
 */
using System;
using System.Collections.Generic;
using ADODB;
using System.Text.RegularExpressions;

namespace OutlookSyncback.Core
{
	class OutlookItem
	{
		/// <summary>
		/// GetType maps message classes onto these kinds; SharingItem and StorageItem are never
		/// returned by it.
		/// </summary>
		internal enum ItemType
		{
			Unknown = 0,
			MailItem,
			PostItem,
			AppointmentItem,
			TaskItem,
			MeetingItem,
			ContactItem,
			JournalItem,
			NoteItem,
			ReportItem,
			DistListItem,
			DocumentItem,
			RemoteItem,
			SharingItem,
			StorageItem,
			TaskRequestItem,
			TaskRequestAcceptItem,
			TaskRequestDeclineItem,
			TaskRequestUpdateItem
		}

		/// <summary>
		/// Produces only digits and hyphens, so formatted dates pass the character filter in
		/// GetName unchanged.
		/// </summary>
		private const string DateTimeFormat = "yyyy-MM-dd-HH-mm-ss";

		private readonly ItemType _type;
		private string _entryID;
		private string _name;
		private string _storeID;
		private string _subject;

		public string Subject
		{
			get { return _subject; }
			set { _subject = value; }
		}

		public string EntryID
		{
			get { return _entryID; }
		}

		/// <summary>
		/// Reads MessageClass and EntryID from the recordset's current row; the casts assume both
		/// fields hold strings.
		/// </summary>
		internal OutlookItem(Recordset set, string storeID)
		{
			_type = this.GetType((string)set.Fields["MessageClass"].Value);
			_entryID = (string)set.Fields["EntryID"].Value;
			_storeID = storeID;
		}

		private object GetObjectItem()
		{
			return OutlookManager.Instance._mapiUtils.GetItemFromID(_entryID, _storeID);
		}

		internal string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Takes a string, so it overloads object.GetType rather than hiding it. Matching is exact
		/// and case-sensitive: a message class with an extra dotted suffix after IPM.Note, for
		/// example, falls through to Unknown.
		/// </summary>
		internal ItemType GetType(string type)
		{
			switch (type)
			{
				case "IPM.Note":
					return ItemType.MailItem;

				case "IPM.Post":
					return ItemType.PostItem;

				case "IPM.Appointment":
					return ItemType.AppointmentItem;

				case "IPM.Task":
					return ItemType.TaskItem;

				case "IPM.Schedule.Meeting.Request":
					return ItemType.MeetingItem;

				case "IPM.Contact":
					return ItemType.ContactItem;

				case "IPM.Activity":
					return ItemType.JournalItem;

				case "IPM.StickyNote":
					return ItemType.NoteItem;

				case "IPM.Report":
					return ItemType.ReportItem;

				case "IPM.DistList":
					return ItemType.DistListItem;

				case "IPM.Document":
					return ItemType.DocumentItem;

				case "IPM.Remote":
					return ItemType.RemoteItem;

				case "IPM.TaskRequest":
					return ItemType.TaskRequestItem;

				case "IPM.TaskRequest.Accept":
					return ItemType.TaskRequestAcceptItem;

				case "IPM.TaskRequest.Decline":
					return ItemType.TaskRequestDeclineItem;

				case "IPM.TaskRequest.Update":
					return ItemType.TaskRequestUpdateItem;

				default:
					return ItemType.Unknown;
			}
		}

		/// <summary>
		/// Builds the name from a short type prefix plus type-specific fields joined by
		/// underscores; missing fields become empty strings. Types without their own case,
		/// including Report and Unknown, use the mail-style fields under an unknown__ prefix.
		/// </summary>
		internal string GetName(Recordset set, Dictionary<string, OutlookItem> itemById)
		{
			int i;
			string name;

			try
			{
				switch (_type)
				{
					case ItemType.MailItem:
						_name = string.Format
						(
							"m_{0}_{1}_{2}",
							GetDateValue(set.Fields["ReceivedTime"].Value),
							GetStringValue(set.Fields["To"].Value),
							GetStringValue(set.Fields["SenderEmailAddress"].Value)
						);

						_subject = GetStringValue(set.Fields["Subject"].Value);
						break;

					case ItemType.PostItem:
						_name = string.Format
						(
							"p_{0}_{1}_{2}",
							GetDateValue(set.Fields["ReceivedTime"].Value),
							GetStringValue(set.Fields["To"].Value),
							GetStringValue(set.Fields["SenderEmailAddress"].Value)
						);

						_subject = _name;
						break;

					case ItemType.AppointmentItem:
						_name = string.Format
						(
							"a_{0}_{1}_{2}_{3}",
							GetDateValue(set.Fields["Start"].Value),
							GetDateValue(set.Fields["End"].Value),
							GetStringValue(set.Fields["Subject"].Value),
							GetStringValue(set.Fields["Location"].Value)
						);

						_subject = GetStringValue(set.Fields["Subject"].Value);
						break;

					case ItemType.MeetingItem:
						_name = string.Format
						(
							"me_{0}_{1}_{2}",
							GetDateValue(set.Fields["ReceivedTime"].Value),
							GetStringValue(set.Fields["SenderEmailAddress"].Value),
							GetStringValue(set.Fields["To"].Value)
						);

						_subject = _name;
						break;

					case ItemType.TaskItem:
						_name = string.Format
						(
							"t_{0}_{1}_{2}",
							GetDateValue(set.Fields["StartDate"].Value),
							GetDateValue(set.Fields["DueDate"].Value),
							GetStringValue(set.Fields["Subject"].Value)
						);

						_subject = GetStringValue(set.Fields["Subject"].Value);
						break;

					case ItemType.TaskRequestItem:
					case ItemType.TaskRequestAcceptItem:
					case ItemType.TaskRequestDeclineItem:
					case ItemType.TaskRequestUpdateItem:
						_name = string.Format
						(
							"tr_{0}_{1}_{2}",
							GetDateValue(set.Fields["ReceivedTime"].Value),
							GetStringValue(set.Fields["To"].Value),
							GetStringValue(set.Fields["SenderEmailAddress"].Value)
						);

						_subject = _name;
						break;

					case ItemType.ContactItem:
						_name =string.Format
						(
							"c_{0}",
							GetStringValue(set.Fields["DisplayName"].Value)
						);

						_subject = GetStringValue(set.Fields["DisplayName"].Value);
						break;

					case ItemType.DistListItem:
						_name = string.Format
						(
							"l_{0}",
							GetStringValue(set.Fields["DisplayName"].Value)
						);

						_subject = GetStringValue(set.Fields["DisplayName"].Value);
						break;

					case ItemType.JournalItem:
						_name =string.Format
						(
							"j_{0}_{1}_{2}",
							GetDateValue(set.Fields["Start"].Value),
							GetStringValue(set.Fields["Subject"].Value),
							GetStringValue(set.Fields["Type"].Value)
						);

						_subject = GetStringValue(set.Fields["Subject"].Value);
						break;

					case ItemType.NoteItem:
						_name =string.Format
						(
							"n_{0}",
							GetStringValue(set.Fields["Subject"].Value)
						);

						_subject = _name;
						break;
					default:
						_name = string.Format
						(
							"unknown__{0}_{1}_{2}",
							GetDateValue(set.Fields["ReceivedTime"].Value),
							GetStringValue(set.Fields["To"].Value),
							GetStringValue(set.Fields["SenderEmailAddress"].Value)
						);

						_subject = _name;
						break;
				}
			}
			catch (Exception)
			{
				// A field lookup or cast that throws discards the partial name, while _subject
				// keeps whatever it held before.
				_name = "unknown";
			}

			// Keeps only word characters (underscore included), dots, @ and hyphens, so "c_Team
			// (A)" becomes "c_TeamA".
			_name = Regex.Replace(_name, @"[^\w\.@-]", "");
			i = 1;
			name = _name;
			// The dictionary is only read here. Because i starts at 1, the first clash yields
			// suffix 2: if c_TeamA is taken, c_TeamA2 is tried, then c_TeamA3.
			while (itemById.ContainsKey(name))
			{
				name = _name + ++i;
			}
			_name = name;

			return _name;
		}

		private string GetDateValue(object date)
		{
			if (date == null || date is DBNull)
			{
				return "";
			}

			// A value that is not a DateTime throws here, and GetName's catch turns that into the
			// name unknown.
			return ((DateTime)date).ToString(DateTimeFormat);
		}

		private string GetStringValue(object str)
		{
			if (str == null || str is DBNull)
			{
				return "";
			}

			// Casts rather than converts, so a value that is not a string also throws into
			// GetName's catch.
			return (string)str;
		}
	}
}
