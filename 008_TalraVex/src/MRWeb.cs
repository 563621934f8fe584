/*
 * Keeps one helper object per user ID in a static map and routes each web call to that user's
 * helper. Login must run first to create the entry; otherwise Authenticate, IsConnected, SendTG,
 * Logout and ResetSession find nothing and return "Please first login in telegram." Logout and
 * ResetSession log the helper out and drop the entry, and ResetSession also deletes the user's
 * folder under the application startup path. The public methods answer with strings: "1" or "0"
 * for success or state, or else a message or exception text.
 */
using System;
using System.Collections.Generic;

namespace TalraVex
{
    public class MRWeb
    {
        /// <summary>
        /// One helper per user ID, shared by all callers; login, logout and reset change it under _lockTG.
        /// </summary>
        private static Dictionary<string, TelegramHelperWEB> _objTG = new Dictionary<string, TelegramHelperWEB>();
        /// <summary>
        /// Guards the adds and removes on _objTG done by Login, Logout and ResetSession.
        /// </summary>
        private static readonly object _lockTG = new object();
        public MRWeb()
        {

        }
        /// <summary>
        /// Reuses an existing helper for the user ID, so a later call with a different mobile
        /// number keeps the number given first; a null user ID makes the dictionary throw, and the
        /// message is returned.
        /// </summary>
        public static string Login(string mobileNo, string userID)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(mobileNo))
                {
                    return "Mobile number is empty.";
                }
                TelegramHelperWEB helper;
                lock (_lockTG)
                {
                    if (!_objTG.TryGetValue(userID, out helper))
                    {
                        helper = new TelegramHelperWEB(mobileNo, userID);
                        _objTG.Add(userID, helper);
                    }
                }
                // LogIn runs after the lock is released, so a slow login does not hold up other
                // users' map changes.
                return helper.LogIn();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        public static string Authenticate(string authCode, string userID)
        {
            try
            {
                if (_objTG.ContainsKey(userID))
                {
                    return _objTG[userID].Authenticate(authCode);
                }
                return "Please first login in telegram.";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        /// <summary>
        /// Unlike the other methods this has no catch, so an exception from the helper reaches the
        /// caller.
        /// </summary>
        public static string IsConnected(string userID)
        {
            if (_objTG.ContainsKey(userID))
            {
                if (!_objTG[userID].IsConnected())
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            return "Please first login in telegram.";
        }
        public static string SendTG(int msgType, string mobileNo, string msg, string userID)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(mobileNo))
                {
                    return "Mobile number is empty.";
                }
                // Both the target number and the user ID must be non-blank before the helper
                // lookup.
                if (string.IsNullOrWhiteSpace(userID))
                {
                    return "User ID is empty.";
                }
                if (_objTG.ContainsKey(userID))
                {
                    return _objTG[userID].SendTelegram(msgType, mobileNo, msg);
                }
                return "Please first login in telegram.";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        public static string Logout(string userID)
        {
            try
            {
                lock (_lockTG)
                {
                    if (_objTG.ContainsKey(userID))
                    {
                        // If LogOut throws, the entry stays in the map and the exception text is
                        // returned instead of "1".
                        _objTG[userID].LogOut();
                        _objTG[userID] = null;
                        _objTG.Remove(userID);
                        return "1";
                    }
                }
                return "Please first login in telegram.";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        public static string ResetSession(string userID)
        {
            try
            {
                lock (_lockTG)
                {
                if (_objTG.ContainsKey(userID))
                {
                    // The folder path is resolved before logging out, so an invalid user ID throws
                    // before the helper or the map is touched.
                    string sessionPath = GetSessionFolder(userID);
                    _objTG[userID].LogOut();
                    _objTG[userID] = null;
                    _objTG.Remove(userID);
                    // The folder is deleted with all its contents; if this fails, the helper has
                    // already been removed and only the error text is returned.
                    System.IO.Directory.Delete(sessionPath, true);
                    return "1";
                }
                }
                return "Please first login in telegram.";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        private static string GetSessionFolder(string userID)
        {
            string basePath = System.IO.Path.GetFullPath(System.Windows.Forms.Application.StartupPath)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                + System.IO.Path.DirectorySeparatorChar;
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, userID))
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            // An ID of ".." resolves to "C:\" and fails the prefix test; an empty ID or "."
            // resolves to "C:\App", which is no longer than the base, so both are rejected.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || fullPath.Length <= basePath.Length)
            {
                throw new ArgumentException("Invalid user ID.");
            }
            return fullPath;
        }
    }
}
