using System;
using System.Reflection;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
/// <summary>
/// Compiles a script file from disk into an in-memory assembly with the CodeDom C# compiler, then
/// creates its Script object and calls Init.
/// </summary>
public class Compiler
{

    //Results from the Compiler
    public static Assembly a;
    public CompilerResults cr;
    public MethodInfo test;
    public Type tp;
    public Object o;
    public string dir;
    public string tmpdir;
    public string libdir;
    public string output = String.Empty;

    public Compiler()
    {		
    }
	
	// Compiler function
	public bool Compile(string source, string[] references)
    {
		
		// Set up compiler
        CodeDomProvider icc = CodeDomProvider.CreateProvider("CSharp");
        CompilerParameters cp = new CompilerParameters();
        cp.GenerateExecutable = false;
        // No file is written; the assembly is reachable only through cr.CompiledAssembly.
        cp.GenerateInMemory = true;
		
		// Add references
		for( int i = 0; i < references.Length; i++) {
			cp.ReferencedAssemblies.Add(references[i]);
		}
		
        // source is a file path, not code text.
        cr = icc.CompileAssemblyFromFile(cp, source);

        output = "FULL Compilation output:\n---------------------------------------------\n";
        foreach (string str in cr.Output)
            output += str + "\n";

        if (cr.Errors.HasErrors)
        {
            StringBuilder sb = new StringBuilder("Compiling file: ");
            sb.AppendFormat("\"{0}\"", source);
            sb.Append("\n\n---------------------------------------------\nCOMPILATION ERRORS\n---------------------------------------------\n");
            foreach (CompilerError ce in cr.Errors)
            {
                sb.AppendFormat("{0} at line {1} column {2} \n", ce.ErrorText, ce.Line, ce.Column);
            }
            sb.Append("---------------------------------------------\n");
            // Errors go before the full compiler output so they appear first in the log. Each one
            // reads "text at line L column C".
            output = sb.ToString() + "\n\n" + output;

			Utils.U3DP_Debug(Utils.DebugType.Error, output);
			
            return false;
        }
		else {
			output += "\n\nCompilation successful\n";
			Utils.U3DP_Debug(Utils.DebugType.Log, output);
		}
		
		return true;
    }
	
	// Produces the compiled version of the script and runs its Init method
	public bool Compilation( string exename, string file)
    {
        // Paths use backslashes and the standalone layout, where Managed sits in "<exename>_Data"
        // under the data folder's parent. exename must match the built executable's name.
        dir = UnityEngine.Application.dataPath + "\\..\\";
        libdir = dir + exename + "_Data\\Managed\\";
		
		
		
        string[] ReferenceFiles = {
			libdir + "UnityEngine.dll", 
			libdir + "Assembly-CSharp-firstpass.dll",
			libdir + "VPinMameTypeLib.dll"
			};
		// Missing references or a missing source are only logged. Compilation is attempted
		// regardless and reports its own errors.
		for(int i = 0; i < ReferenceFiles.Length; i++) {
			if( File.Exists(@ReferenceFiles[i]) == true){
				Utils.U3DP_Debug(Utils.DebugType.Log, @ReferenceFiles[i]+" was found", 10);
			}else {
				Utils.U3DP_Debug(Utils.DebugType.Log, @ReferenceFiles[i]+" was not found", 10);
			}
		}
		if( File.Exists(@file) == true){
			Utils.U3DP_Debug(Utils.DebugType.Log, @file+" was found", 10);
			
		}else {
			Utils.U3DP_Debug(Utils.DebugType.Log, @file+" was not found", 10);
			
		}
		
		if( Compile(@file, ReferenceFiles) == true) {
			Utils.U3DP_Debug(Utils.DebugType.Log, "Script Compilation output:\n" + output);
			a = cr.CompiledAssembly;
			// The script must declare a class named Script in the global namespace with a public
			// parameterless Init. Invoke passes no arguments.
			o = a.CreateInstance("Script");
			if (o == null) {
				Utils.U3DP_Debug(Utils.DebugType.Error, "No public Script class found in " + @file);
				return false;
			}
			tp = o.GetType();
			test = tp.GetMethod("Init");
			if (test == null) {
				Utils.U3DP_Debug(Utils.DebugType.Error, "No public Init method found in Script class of " + @file);
				return false;
			}
			test.Invoke (o, null);
			return true;
		}else {
			Utils.U3DP_Debug(Utils.DebugType.Error, "Could Not Compile Script " + @file);
			return false;
		}

    }
	
    /// <summary>
    /// Returns a local path for an assembly, or null when the assembly or its CodeBase is missing.
    /// The returned file is not guaranteed to exist.
    /// </summary>
    static string GetFullPathOfAssembly(Assembly assembly)
    {
        if (assembly == null)
        {
            return null;
        }

        string location = assembly.CodeBase;
        if (string.IsNullOrEmpty(location))
        {
            return null;
        }

        // CodeBase is a file URI; LocalPath turns it into a plain path.
        string fileName = new Uri(location).LocalPath;
        if (File.Exists(fileName))
        {
            return fileName;
        }

        // This happens in Unity Web Player, as well as both Unity Editor and published Unity Standalones on Windows systems:
        // assembly.codebase has a path relative to the original build directory, not where the files are located after building.
        // (not sure why it doesn't work for all the files in the Standalone builds...)
        // Assembly.Location/LocalPath doesn't work, and neither does the raw Uri.LocalPath.  Let's do a heuristic search instead.

        // Try to find a matching file in the same directory
        string fullName = assembly.FullName ?? string.Empty;
        // Example: FullName "System, Version=..." gives "System.dll" in the CodeBase directory.
        int firstCommaIndex = fullName.IndexOf(',');

        // With no comma, or a comma in first position, fileName is returned unchanged.
        if (firstCommaIndex > 0)
        {
            var possibleFile = Path.Combine(
                (Path.GetDirectoryName(fileName) ?? string.Empty),
                Path.ChangeExtension(fullName.Substring(0, firstCommaIndex), ".dll")
                );

            if (File.Exists(possibleFile))
            {
                fileName = possibleFile;
            }
        }

        return fileName;
    }

    /// <summary>
    /// Initializes the C# scripting environment in a specific way in order to avoid certain issues.
    /// This should be called as early as possible - before any script evaluations.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This addresses several issues with the C# scripting environment in standalone mode:
    /// </para>
    /// <list type="bullet">
    /// <item><description>Releases of Unity for Mac OS X (as of May 2012) never include a bundled copy of Mono outside the app package,
    /// which means that the scripting environment will be unable to find important support files when trying to auto-detect the Mono path.
    /// If Mono was never installed on the system, the scripting environment fails with a low-level exception rather than indicate that it might be necessary to install Mono.</description></item>
    /// </list>
    /// <para>
    /// The approach taken here is to prime the scripting environment with paths pointing to where it is expected the Mono files support to be found so that
    /// support will be seen during the call to <see cref="Microsoft.CSharp.CSharpCodeProvider.CreateCompiler"/>.  We end up having to accept the default compiler path.
    /// </para>
    /// </remarks>
    public void InitCompiler()
    {
        // Only IOException is swallowed; reflection and other failures propagate to the caller.
        try
        {
            Type csccType = null; // Mono.CSharp.CSharpCodeCompiler

            // The compiler type is internal to the assembly that holds CSharpCodeProvider, so it
            // is located by its full name.
            foreach (Type t in typeof (Microsoft.CSharp.CSharpCodeProvider).Assembly.GetTypes())
            {
                if (t.FullName == "Mono.CSharp.CSharpCodeCompiler")
                {
                    csccType = t;
                    break;
                }
            }

            if (csccType == null)
            {
                Utils.U3DP_Debug(Utils.DebugType.Warning,
"The C# compiler may not yet work on this version of Unity!  Please provide feedback about test results.", 5);
                return;
            }

            // Only systems with a backslash separator are handled; anything else leaves the
            // compiler untouched.
            if (Path.DirectorySeparatorChar != '\\')
            {
                Utils.U3DP_Debug(Utils.DebugType.Warning,
"The C# compiler may not yet work on this operating system!  Please provide feedback about test results.", 5);
                return;
            }

            var monoPath = Environment.GetEnvironmentVariable("MONO_PATH");
            // MONO_PATH entries are split on the platform path separator, ';' on Windows.
            var monoPaths = string.IsNullOrEmpty(monoPath) ? new string[0] : monoPath.Split(Path.PathSeparator);

            FieldInfo mcsField = csccType.GetField("windowsMcsPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            FieldInfo monoField = csccType.GetField("windowsMonoPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            FieldInfo directorySeparatorChar = typeof(Path).GetField("DirectorySeparatorChar", BindingFlags.Static | BindingFlags.Public);

            if (mcsField == null || monoField == null || directorySeparatorChar == null)
            {
                Utils.U3DP_Debug(Utils.DebugType.Warning,
"The C# compiler may not yet work on this version of Mono, since some of the expected fields were not found!  Please provide feedback about test results.", 5);
                return;
            }

            // The Compiler only knows about forward slashes and some empty paths (which evaluate to the Mac OS X Mono bin directory).
            var currentDirectorySeparator = Path.DirectorySeparatorChar; // always '\\' on Windows since we made sure of that above
            // Path.DirectorySeparatorChar is process-wide. Reading a static field can run the
            // type's static initializer, so the swap has to bracket the reads.
            directorySeparatorChar.SetValue(null, '/');

            string mcsPath;

            try
            {
                mcsPath = (string)mcsField.GetValue(null);
                monoPath = (string)monoField.GetValue(null);
            }
            finally
            {
                // Restored in finally so that an exception during the reads cannot leave every
                // later Path call using '/'.
                directorySeparatorChar.SetValue(null, currentDirectorySeparator);
            }

            // The compiler might already have found the correct path, but let's see whether we can find one manually.
            if (!File.Exists(@mcsPath) || !File.Exists(@monoPath))
            {
                // GetEntryAssembly can be null inside Unity; the fallback is the assembly that
                // defines Uri.
                var exePath = GetFullPathOfAssembly(Assembly.GetEntryAssembly()) ?? GetFullPathOfAssembly(typeof (Uri).Assembly);

                var monoDir = exePath;

                if (!string.IsNullOrEmpty(exePath))
                {
                    exePath = Path.GetFullPath(exePath);

                    // First, look for the Mono library directory in the parent directories:
                    while (true)
                    {
                        // Walks up one directory at a time. GetDirectoryName returns null at the
                        // root, so with no Mono/lib/mono/2.0 found the walk ends with exePath null
                        // or a directory that does not exist.
                        exePath = Path.GetDirectoryName(exePath);
                        
                        if (exePath == null)
                        {
                            break;
                        }

                        if (Directory.Exists(Path.Combine(exePath, "Mono/lib/mono/2.0")))
                        {
                            exePath = Path.Combine(exePath, "Mono/lib/mono/2.0");
                            break;
                        }

                        if (!Directory.Exists(exePath))
                        {
                            break;
                        }
                    }

                    if (string.Equals("Mono/lib/mono/2.0", "Mono/bin", StringComparison.Ordinal))
                    {
                        // Nope.
                        monoDir = null;
                    }
                    else if (!string.IsNullOrEmpty(monoDir))
                    {
                        monoDir = Path.GetFullPath(monoDir);

                        while (true)
                        {
                            // Same upward walk, this time looking for Mono/bin beside any
                            // ancestor.
                            monoDir = Path.GetDirectoryName(monoDir);
                            
                            if (monoDir == null)
                            {
                                break;
                            }
                            
                            if (Directory.Exists(Path.Combine(monoDir, "Mono/bin")))
                            {
                                monoDir = Path.Combine(monoDir, "Mono/bin");
                                break;
                            }
                            if (!Directory.Exists(monoDir))
                            {
                                break;
                            }
                        }
                    }
                }

                var alternateCompilerPath = Environment.GetEnvironmentVariable("CSI_COMPILER_PATH"); // resolves the envvar if it is defined by the user
                var alternateCompilerPaths = string.IsNullOrEmpty(alternateCompilerPath) ? new string[0] : alternateCompilerPath.Split(Path.PathSeparator);

                // Search order matters because the first match wins. The working directory and
                // CSI_COMPILER_PATH override the detected Mono folders, MONO_PATH and Program
                // Files.
                var pathsToTry = new List<string>();

                pathsToTry.Add(Directory.GetCurrentDirectory());
                pathsToTry.AddRange(alternateCompilerPaths);
                pathsToTry.Add(exePath);
                pathsToTry.Add(monoDir);
                pathsToTry.AddRange(monoPaths);

                // Unset folders or variables come back null or empty and are skipped below.
                var programFilesPaths = new string[]
                                            {
                                                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                                                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                                                Environment.GetEnvironmentVariable("ProgramFiles"),
                                                Environment.GetEnvironmentVariable("ProgramFiles(x86)"),
                                            };

                foreach (var programFilesPath in programFilesPaths)
                {
                    if (!string.IsNullOrEmpty(programFilesPath))
                    {
                        pathsToTry.Add(Path.Combine(programFilesPath, "Unity/Editor/Data/Mono/lib/mono/2.0"));
                        pathsToTry.Add(Path.Combine(programFilesPath, "Unity/Editor/Data/Mono/bin"));
                    }
                }

                if (!File.Exists(@mcsPath))
                {
                    // gmcs prefers .exe over .bat, while mono below prefers .bat over .exe.
                    mcsPath = SearchForFullPath("gmcs", pathsToTry, ".exe", ".bat");
                }

                if (!File.Exists(@monoPath))
                {
                    monoPath = SearchForFullPath("mono", pathsToTry, ".bat", ".exe");
                }

                if (!File.Exists(@mcsPath) || !File.Exists(@monoPath))
                {
                    // Couldn't find the path manually, so let's ask Unity to have a try:

                    var cctor = csccType.TypeInitializer;

                    if (cctor == null)
                    {
                        Utils.U3DP_Debug(Utils.DebugType.Warning,
"The C# compiler may not yet work on this version of Mono, since some of the paths are still missing!  Please provide feedback about test results.", 5);
                    }
                    else
                    {
                        // Call the static constructor, which does its own path resolution
                        cctor.Invoke(null, null);

                        // We pick the field up here
                        var altPath = (string)mcsField.GetValue(null);

                        if (File.Exists(@altPath))
                        {
                            mcsPath = altPath;
                        }

                        altPath = (string)monoField.GetValue(null);

                        if (File.Exists(@altPath))
                        {
                            monoPath = altPath;
                        }
                    }
                }

                // Put our saved values back.
                if (File.Exists(@mcsPath))
                {
                    mcsField.SetValue(null, mcsPath);
                }

                if (File.Exists(@monoPath))
                {
                    monoField.SetValue(null, monoPath);
                }
            }
        }
        catch (IOException)
        {
            // skip trying and just fail if this didn't work
        }
    }

    /// <summary>
    /// Returns the first existing file built from a search path, the name and an extension, trying
    /// the extensions in the given order within each path. Null or empty entries are skipped, and
    /// null is returned when nothing matches.
    /// </summary>
    private static string SearchForFullPath(string fileNameWithoutExtension, IEnumerable<string> searchPaths, params string[] fileExtensions)
    {
        if (searchPaths == null)
        {
            return null;
        }

        string result;

        foreach (var searchPath in searchPaths)
        {
            if (string.IsNullOrEmpty(searchPath))
            {
                continue;
            }

            result = Path.Combine(searchPath, fileNameWithoutExtension);

            if (fileExtensions == null || fileExtensions.Length <= 0)
            {
                if (File.Exists(result))
                {
                    return result;
                }
            }
            else
            {
                foreach (var fileExtension in fileExtensions)
                {
                    // ChangeExtension replaces the previous try, so "gmcs" becomes "gmcs.exe" and
                    // then "gmcs.bat", not "gmcs.exe.bat".
                    result = Path.ChangeExtension(result, fileExtension);

                    if (File.Exists(result))
                    {
                        return result;
                    }
                }
            }
        }

        return null;
    }
}
