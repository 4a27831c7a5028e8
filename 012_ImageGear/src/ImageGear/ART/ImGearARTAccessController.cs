/*
 * Decides whether the current access token permits an operation on a page, a group or a mark. Each
 * public IsAccessAllowed overload hands the question to the matching abstract OnIsAccessAllowed,
 * which a subclass implements. Each overload also wraps that call in a per-thread guard: if a
 * controller's own check leads back into IsAccessAllowed on the same thread, the inner call gets
 * true instead of recursing. Page only stores the page the controller is attached to.
 */
using System;

using System.Runtime;
using System.Security.Permissions;

using System.Collections.Generic;

namespace ImageGear.ART
{
	public abstract class ImGearARTAccessController
	{
		#region Public MTAG's

		public abstract ImGearARTAccessToken AccessToken
		{
			get;
			set;
		}

		protected abstract bool OnIsAccessAllowed(ImGearARTAccessRights accessRights);
		protected abstract bool OnIsAccessAllowed(ImGearARTAccessRights accessRights, ImGearARTGroup group);
		protected abstract bool OnIsAccessAllowed(ImGearARTAccessRights accessRights, ImGearARTMark mark);
		#endregion

		#region Protected MTAG's

		protected ImGearARTAccessController()
		{
		}
		#endregion

		#region Internal implementation

		public bool IsAccessAllowed(ImGearARTAccessRights accessRights)
		{
			if (checkingAccessList == null)
				checkingAccessList = new List<ImGearARTAccessController>();
			// A nested check for this same controller on this thread grants access rather than
			// recursing endlessly.
			if (checkingAccessList.Contains(this))
				return true;
			try
			{
				checkingAccessList.Add(this);
				return OnIsAccessAllowed(accessRights);
			}
			finally
			{
				// Removing the controller in finally means a check that throws cannot leave it in
				// the list, where every later check on this thread would return true.
				bool success = checkingAccessList.Remove(this);
			}
		}

		public bool IsAccessAllowed(ImGearARTAccessRights accessRights, ImGearARTGroup group)
		{
			if (checkingAccessList == null)
				checkingAccessList = new List<ImGearARTAccessController>();
			if (checkingAccessList.Contains(this))
				return true;
			try
			{
				checkingAccessList.Add(this);
				return OnIsAccessAllowed(accessRights, group);
			}
			finally
			{
				bool success = checkingAccessList.Remove(this);
			}
		}

		public bool IsAccessAllowed(ImGearARTAccessRights accessRights, ImGearARTMark mark)
		{
			if (checkingAccessList == null)
				checkingAccessList = new List<ImGearARTAccessController>();
			if (checkingAccessList.Contains(this))
				return true;
			try
			{
				checkingAccessList.Add(this);
				return OnIsAccessAllowed(accessRights, mark);
			}
			finally
			{
				bool success = checkingAccessList.Remove(this);
			}
		}

		/// <summary>
		/// ThreadStatic gives each thread its own list. A field initializer would run only for the
		/// first thread, so each overload creates the list lazily.
		/// </summary>
		[ThreadStatic]
		private static List<ImGearARTAccessController> checkingAccessList;
		#endregion

		#region Internal members

		#region Private Members
		ImGearARTPage m_artPage = null;
		#endregion

		#region Internal Members

		public ImGearARTPage Page
		{
			get
			{
				return m_artPage;
			}
			set
			{
				m_artPage = value;
			}

		}
		#endregion
		#endregion
	}
}
