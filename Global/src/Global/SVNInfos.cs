using UnityEngine;

namespace Global
{
	/// <summary>
	/// Build details as strings. Fields still showing $WC...$ text were never substituted and keep
	/// that text as it stands.
	/// </summary>
	public static class SVNInfos
	{
		// Current subversion Revision : this value will be replaced by subwcrev
		public static string s_Revision = "265";
		/// <summary>
		/// Like the two fields below, this is only filled in when the build tool substitutes the
		/// placeholder.
		/// </summary>
		public static string s_Revision16 = "$WCREV&0xFF$";
		public static string s_Revisionp100 = "$WCREV+100$";
		public static string s_Revisionm100 = "$WCREV-100$";
		
		// TRUE if there is local modification of source code : this value will be replaced by subwcrev
		public static string s_Modified = "Modified";
		
		// TRUE if there exists unversioned file : this value will be replaced by subwcrev
		public static string s_Unversioned = "$WCUNVER?Unversioned items found:no unversioned items$";
		
		// Last Commited Date : this value will be replaced by subwcrev im ms datein iso format yyyy/MM/dd hh:mm:ss
		public static string s_Date = "2015/06/27 14:48:16";
		
		// Last Commited Date : this value will be replaced by subwcrev im customized format
		public static string s_CustDate = "Sat, 27 June 2015";
		
		// Last Commited Date : this value will be replaced by subwcrev im ms datein iso format yyyy/MM/dd hh:mm:ss
		public static string s_DateUTC = "2015/06/27 12:48:16";
		
		// Last Commited Date : this value will be replaced by subwcrev im customized format
		public static string s_CustDateUTC = "Sat, 27 June 2015";
		
		// Last Commited Date : this value will be replaced by subwcrev im ms datein iso format yyyy/MM/dd hh:mm:ss
		public static string s_TimeNow = "2015/06/27 14:54:23";
		
		// Last Commited Date : this value will be replaced by subwcrev im ms datein iso format yyyy/MM/dd hh:mm:ss
		public static string s_TimeNowUTC = "2015/06/27 12:54:23";
		
		// Last Commited Date : this value will be replaced by subwcrev
		public static string s_RevRange = "264:265";
		
		// One working copy contains a mix of svn revision : this value will be replaced by subwcrev
		public static string s_Mixed = "Mixed revision WC";
		
		// All Repositiories are fixed : this value will be replaced by subwcrev
		public static string s_ExtAllFixed = "$WCEXTALLFIXED?All externals fixed:Not all externals fixed$";
		
		// True if repo is tagged : this value will be replaced by subwcrev to compute target version numbering
		public static string s_IsTagged = "$WCISTAGGED?Tagged:Not tagged$";
		
		// URL : this value will be replaced by subwcrev im ms datein iso format yyyy/MM/dd hh:mm:ss
		public static string s_URL = "https://repository.example/trunk/";
		
		// I we are storing this source file in a repository : this value will be replaced by updatesubwc
		public static string s_isInSVN = "versioned"; // versioned/unversioned

		////// LOCK INFO ////
		/// 
		// True if the source code need lock
		public static string s_needslck = "FALSE";
		// True if the source code is curently locked
		public static string s_islocked = "not locked";
		
		// Lock date UTC
		public static string s_lockdateutc = "1970/01/01 00:00:00";
		// Lock date local
		public static string s_lockdate = "1970/01/01 01:00:00";
		// Lock date UTC
		public static string s_lockcustutc = "Thu, 01 January 1970";
		// Lock date local
		public static string s_lockcust = "Thu, 01 January 1970";
		
		// Lock owner
		public static string s_lockown = string.Empty;
		
		// Lock comment
		public static string s_lockcmt = string.Empty;

		// Run Time Evaluation : Flag to set when source is modified
		public static bool s_modified = true;

	}

}
