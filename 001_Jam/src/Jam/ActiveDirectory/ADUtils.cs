using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Jam.ActiveDirectory
{
    /// <summary>
    /// Access rights of files and folders.
    /// </summary>
    public static class ADUtils
    {
        /// <summary>
        /// Gives the folder a protected access list (nothing inherited): the current user may do
        /// everything, the other users may only read.
        /// </summary>
        public static void RestrictNtfsAccessToCurrentUser(string pFolderPath)
        {
            var lSecurity = new DirectorySecurity();
            lSecurity.SetAccessRuleProtection(true, false);
            const InheritanceFlags cInherit = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            lSecurity.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, cInherit, PropagationFlags.None, AccessControlType.Allow));
            lSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.ReadAndExecute, cInherit, PropagationFlags.None, AccessControlType.Allow));
            Directory.SetAccessControl(pFolderPath, lSecurity);
        }
    }
}
