using System;
using System.IO;
using System.Text.RegularExpressions;

namespace JSTrace
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: JSTrace FILE.js");
                return;
            }
            Run(args[0]);
        }

        private static void Run(string file)
        {
            string text = "";
            try
            {
                using (StreamReader sr = new StreamReader(file))
                {
                    while (sr.Peek() >= 0)
                    {
                        string line = sr.ReadLine();
                        // Only lines whose trimmed text starts with the word "function" get a log line,
                        // not those starting with a name such as "functions".
                        if (Regex.IsMatch(line, @"^\s*function(?![\w$])"))
                        {
                            // The marker is checked on the raw line because the next step removes
                            // it from the logged text.
                            bool ignore = line.Contains("/*ignore parms*/");
                            // The log line goes inside the body: read on to the opening brace when it
                            // stands on a later line, and keep any body text after it for below the log.
                            while (!line.Contains("{") && sr.Peek() >= 0)
                            {
                                line += Environment.NewLine + sr.ReadLine();
                            }
                            string body = line.Contains("{") ? line.Substring(line.IndexOf("{") + 1) : "";
                            line = line.Substring(0, line.Length - body.Length);
                            text += line + Environment.NewLine;
                            string method = line.Trim().Replace("function ", "").Replace("{", "").Replace("/*ignore parms*/", "");
                            method = method.Replace(Environment.NewLine, " ");
                            string methodName = method.Substring(0, method.IndexOf("("));
                            // With "function add(a, b) {", method is "add(a, b) ", methodName is
                            // "add", and parmsAll is "a, b ": only the leading name is cut off.
                            string parmsAll = method.Substring(methodName.Length).Replace(")", "").Replace("(", "");
                            string[] parms = parmsAll.Trim().Split(',');
                            text += "    console.log('" + method + "'";
                            string finalTextReturn = "";
                            if (!ignore)
                            {
                                foreach (string p in parms)
                                {
                                    // An empty parameter list splits into one empty string, which
                                    // must not become a "+  +" term.
                                    if (!p.Equals(""))
                                    {
                                        finalTextReturn += " + " + p + " +  ' - '";
                                    }
                                }
                                finalTextReturn += ");";
                            }
                            else
                            {
                                finalTextReturn += ");";
                            }
                            // Strips the separator after the last argument, so "add(a, b)" ends as
                            // " + a +  ' - ' + b );" rather than with a dangling dash.
                            text += finalTextReturn.Replace("+  ' - ')", ")") + Environment.NewLine;
                            if (!body.Trim().Equals(""))
                            {
                                text += body + Environment.NewLine;
                            }
                        }
                        else
                        {
                            text += line + Environment.NewLine;
                        }
                    }
                    File.WriteAllText(Path.ChangeExtension(file, ".trace.js"), text);
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(e.Message);
            }
        }
    }
}
