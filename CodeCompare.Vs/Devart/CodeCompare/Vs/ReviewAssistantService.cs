/*
 * Looks up a public static AssociateRepositoryFile method on a package type in an assembly that is
 * already loaded, then forwards calls to it through reflection. The static constructor runs once
 * and scans only the assemblies loaded at that moment. It accepts an assembly only when both its
 * simple name and its public key token match, and the first match that contains the type ends the
 * search. If nothing matches, the MethodInfo stays null and AssociateRepositoryFile silently does
 * nothing.
 */
using System;
using System.Reflection;
using Microsoft.VisualStudio.Shell;
using Devart.Common;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
    public static class ReviewAssistantService
    {
        static ReviewAssistantService()
        {
            devartPublicKeyToken = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                AssemblyName assemblyName = assembly.GetName();
                if (assemblyName.Name.Equals("Devart.ReviewAssistant") && AreArraysEqual(assemblyName.GetPublicKeyToken(), devartPublicKeyToken))
                {
                    System.Type reviewAssistantType = assembly.GetType("Devart.ReviewAssistant.ReviewAssistantPackage");
                    if (reviewAssistantType != null)
                    {
                        associateRepositoryFile = reviewAssistantType.GetMethod("AssociateRepositoryFile", BindingFlags.Static | BindingFlags.Public);
                        return;
                    }
                }
            }
        }

        public static void AssociateRepositoryFile(string sourceControl, string filePath, string repositoryFilePath, string revisionId)
        {
            if (associateRepositoryFile != null)
            {
                try
                {
                    // The four strings are passed positionally in this order. Any exception is
                    // handed to the failure handler instead of reaching the caller, including one
                    // thrown inside the target, which reflection wraps.
                    associateRepositoryFile.Invoke(null, new object[] { sourceControl, filePath, repositoryFilePath, revisionId });
                }
                catch (Exception e)
                {
                    VsOperationFailedProvider.HandleException("AssociateRepositoryFile", e);
                }
            }
        }

        /// <summary>
        /// Null equals only null. Otherwise the arrays need equal lengths and equal bytes at every
        /// index; for example, {1,2} against {1,3} fails at index 1.
        /// </summary>
        private static bool AreArraysEqual(byte[] array1, byte[] array2)
        {
            if (array1 == null)
                return array2 == null;

            if (array2 == null)
                return false;

            if (array1.Length != array2.Length)
                return false;

            for (int i = 0; i < array1.Length; i++)
                if (array1[i] != array2[i])
                    return false;

            return true;
        }

        private static byte[] devartPublicKeyToken;
        private static MethodInfo associateRepositoryFile;
    }
}
