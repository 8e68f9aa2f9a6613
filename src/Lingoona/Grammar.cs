/*
 * Wraps a native grammar library behind static methods and falls back to managed behaviour when
 * that library can't be used. The static constructor runs once, initializes the native side and
 * records whether it reports itself available. Every public method checks that flag before calling
 * through NativeMethods. Without the library, useGrammar strips the <<...>> markup with a regex
 * and substitutes numbered parameters, generateName returns the noun unchanged, getLanguage
 * returns null, and the language and variable setters do nothing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Runtime.InteropServices;

namespace Lingoona {
public class Grammar
{
    /// <summary>
    /// Written only in the static constructor; it stays false when the library is missing or lacks
    /// an entry point, because those exceptions are caught before any assignment.
    /// </summary>
    private static bool available = false;
    static Grammar()
    {
        try
        {
            // initialize runs before isAvailable is asked; exception types other than the two
            // caught below escape the static constructor.
            NativeMethods.initialize();
            available = NativeMethods.isAvailable();
            if (!available)
            {
                UnityEngine.Debug.Log("The Lingoona Grammar Library is no longer available. Did your trial expire?");
            }
        }
        catch (DllNotFoundException)
        {
            UnityEngine.Debug.Log("The Lingoona Grammar Library couldn't be found.");
        }
        catch (EntryPointNotFoundException)
        {
            UnityEngine.Debug.Log("The Lingoona Grammar Library is missing one or more entry points.");
        }
    }

    public static void setLanguage(string language)
    {
        if (available)
        {
            NativeMethods.setLanguage(language);
        }
    }
    public static String getLanguage()
    {
        if (available)
        {
            return NativeMethods.getLanguage();
        }
        return null;
    }

    public static String useGrammar(string template, List<String> parameters)
    {
        if (available)
        {
            // A null parameter list throws here at ToArray; the list's Count is passed as the
            // array length the marshaller uses.
            return NativeMethods.useGrammar(template, 4096, parameters.ToArray(), parameters.Count);
        }
        else
        {
            // Group 1 captures the lowercase or underscore word, or the digit run, after an
            // optional prefix ending in a colon: "<<A:2>>" yields "2", and "<<an_item>>" yields
            // "an_item".
            Regex grulesRegex = new Regex(@"<<(?:[^>]+:)?([a-z_]+|\d+)>>");
            Match match;
            // Each pass rescans the edited string from the start, so text inserted from a
            // parameter is itself searched for markup.
            while ((match = grulesRegex.Match(template)).Success) {
                // The pattern gives group 1 at least one character, so its first character decides
                // between the numeric and word cases.
                char ch = match.Groups[1].Value[0];
                if (ch >= '0' && ch <= '9')
                {
                    // Placeholder numbers are 1-based; for 0 or anything above Count, the
                    // placeholder is removed and nothing is inserted.
                    int plindex = int.Parse(match.Groups[1].Value);
                    template = template.Remove(match.Groups[0].Index, match.Groups[0].Length);
                    if (plindex > 0 && plindex <= parameters.Count)
                    {
                        string param = parameters[plindex - 1];
                        // Everything from the first '^' onward is dropped, so "engine^n" is
                        // inserted as "engine".
                        int caseIndex = param.IndexOf('^');
                        if (caseIndex != -1)
                        {
                            param = param.Remove(caseIndex);
                        }
                        template = template.Insert(match.Groups[0].Index, param);
                    }
                }
                else
                {
                    // Removes the leading "<<" and then the trailing ">>", keeping any prefix: for
                    // "<<A:b>>" at index 0 with length 7, Remove(0,2) leaves "A:b>>", and
                    // Remove(3,2) leaves "A:b".
                    template = template.Remove(match.Groups[0].Index, 2).Remove(match.Groups[0].Index + match.Groups[0].Length - 4, 2);
                }
            }
            return template;
        }
    }
    /// <summary>
    /// Without parameters, the native call gets a null array and count 0, and the fallback deletes
    /// numeric placeholders outright.
    /// </summary>
    public static String useGrammar(string template)
    {
        if (available)
        {
            return NativeMethods.useGrammar(template, 4096, null, 0);
        }
        else
        {
            Regex grulesRegex = new Regex(@"<<(?:[^>]+:)?([a-z_]+|\d+)>>");
            Match match;
            while ((match = grulesRegex.Match(template)).Success)
            {
                char ch = match.Groups[1].Value[0];
                if (ch >= '0' && ch <= '9')
                {
                    template = template.Remove(match.Groups[0].Index, match.Groups[0].Length);
                }
                else
                {
                    template = template.Remove(match.Groups[0].Index, 2).Remove(match.Groups[0].Index + match.Groups[0].Length - 4, 2);
                }
            }
            return template;
        }
    }

    public static String generateName(string noun, List<string> components)
    {
        if(available)
        {
            // components.Count is passed both as the length argument and as the array count.
            return NativeMethods.generateName(noun, components.Count, components.ToArray(), components.Count);
        }
        else
        {
            return noun;
        }
    }

    // Grammar variables
    public static void setVariable(string name, string value)
    {
        // Variables are not stored in managed code, so without the native library they are
        // dropped.
        if (available)
        {
            NativeMethods.setVariable(name, value);
        }
    }
    public static void clearVariable(string name)
    {
        if (available)
        {
            NativeMethods.clearVariable(name);
        }
    }
    public static void clearVariables()
    {
        if (available)
        {
            NativeMethods.clearVariables();
        }
    }
}

/// <summary>
/// All entry points share one library name and use Cdecl; strings cross as UTF-16 LPWStr.
/// </summary>
class NativeMethods
    {
        private const string nativeLibrary = "lingoona_grammar_kerbal";

        [DllImport(nativeLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void initialize();
        /// <summary>
        /// The bool return uses the default P/Invoke marshalling as a 4-byte BOOL.
        /// </summary>
        [DllImport(nativeLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool isAvailable();
        [DllImport(nativeLibrary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setLanguage([MarshalAs(UnmanagedType.LPWStr)]string language);
        [DllImport(nativeLibrary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static extern string getLanguage();
        /// <summary>
        /// SizeParamIndex = 3 makes the fourth argument, pcount, give the marshalled array's
        /// length.
        /// </summary>
        [DllImport(nativeLibrary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static extern string useGrammar(
            [MarshalAs(UnmanagedType.LPWStr)]string template,
            int length,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 3)]string[] parameters,
            int pcount);
        [DllImport(nativeLibrary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static extern string generateName(
            [MarshalAs(UnmanagedType.LPWStr)]string noun,
            int length,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 3)]string[] components,
            int ccount);

        // Variables
        [DllImport(nativeLibrary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void setVariable(
            [MarshalAs(UnmanagedType.LPWStr)]string name,
            [MarshalAs(UnmanagedType.LPWStr)]string value
        );
        [DllImport(nativeLibrary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void clearVariable(
            [MarshalAs(UnmanagedType.LPWStr)]string name
        );
        [DllImport(nativeLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void clearVariables(
        );
    }
}
