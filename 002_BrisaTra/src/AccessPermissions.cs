/*
 * Grants full-control allow rules on existing files and directories, either to a named account or
 * to the world SID, and checks or resolves account names. Each grant method reads the path's
 * current access control list, adds one rule, and writes the whole descriptor back. A path that
 * does not exist is skipped without error. Directory rules pass down to child folders and files,
 * while file rules do not inherit.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace BrisaTra
{
    public class AccessPermissions
    {
        public static void SetDirectoryFullAccessPermission(string directoryPath, string username)
        {
            // Nonexistent paths return silently, so the caller gets no signal that nothing was
            // granted.
            if (Directory.Exists(directoryPath))
            {
                DirectorySecurity directorySecurity = Directory.GetAccessControl(directoryPath);

                // ContainerInherit plus ObjectInherit, with PropagationFlags.None, applies the
                // rule to this directory itself and passes it down to subfolders and files beneath
                // it.
                FileSystemAccessRule writeAclentry = new FileSystemAccessRule(username,
                    FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow);

                directorySecurity.AddAccessRule(writeAclentry);

                // AddAccessRule only changes the in-memory copy, so nothing reaches the disk until
                // this call writes the descriptor back.
                Directory.SetAccessControl(directoryPath, directorySecurity);
            }
        }

        public static void SetDirectoryFullAccessPermissionsForEveryone(string directoryPath)
        {
            if (Directory.Exists(directoryPath))
            {
                // The world SID is built from its well-known type, so no name lookup is involved,
                // and this type accepts a null domain SID.
                SecurityIdentifier everyoneIdentity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

                DirectorySecurity directorySecurity = Directory.GetAccessControl(directoryPath);

                FileSystemAccessRule writeAclentry = new FileSystemAccessRule(everyoneIdentity,
                    FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow);

                directorySecurity.AddAccessRule(writeAclentry);

                Directory.SetAccessControl(directoryPath, directorySecurity);
            }
        }

        public static void SetFileFullAccessPermission(string filePath, string username)
        {
            if (File.Exists(filePath))
            {
                FileSecurity fileSecurity = File.GetAccessControl(filePath);

                // Files have no children, so the rule has no inheritance flags.
                FileSystemAccessRule writeAclentry = new FileSystemAccessRule(username,
                    FileSystemRights.FullControl, InheritanceFlags.None,
                    PropagationFlags.None, AccessControlType.Allow);

                fileSecurity.AddAccessRule(writeAclentry);

                File.SetAccessControl(filePath, fileSecurity);
            }
        }

        public static void SetFileFullAccessPermissionsForEveryone(string filePath)
        {
            if (File.Exists(filePath))
            {
                SecurityIdentifier everyoneIdentity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

                FileSecurity directorySecurity = File.GetAccessControl(filePath);

                FileSystemAccessRule writeAclentry = new FileSystemAccessRule(everyoneIdentity,
                    FileSystemRights.FullControl, InheritanceFlags.None,
                    PropagationFlags.None, AccessControlType.Allow);

                directorySecurity.AddAccessRule(writeAclentry);

                File.SetAccessControl(filePath, directorySecurity);
            }
        }

        /// <summary>
        /// Translates the name to a SID and reports whether it is an account SID. A name that
        /// cannot be mapped gives false, but any other exception from Translate reaches the caller.
        /// </summary>
        public static bool AccountExists(string username)
        {
            var ret = false;
            try
            {
                ret = ((SecurityIdentifier)new NTAccount(username).Translate(typeof(SecurityIdentifier))).IsAccountSid();
            }
            catch (IdentityNotMappedException)
            {
            }

            return ret;
        }

        public static string GetLocalSystemUserName()
        {
            // Builds the SID from a fixed string and translates it to an NTAccount, whose Value
            // has the domain\name form. A failed mapping is not caught here.
            var account = new SecurityIdentifier("S-1-5-18");
            var username = account.Translate(typeof(NTAccount));

            return username.Value;
        }
    }
}
