/*
 * Carries the shared state of a code-writing pass: the output writer, the script and context type,
 * and an indentation that Indent and Deindent move by TabSize. Writer must be set before any
 * WriteLine call, and Deindent stops at zero.
 */
using System;

namespace Brivizo.Gui.FlowLang
{
    public class FlowCompilerState
    {
        public FlowScript Script;
        public int Indentation;
        public int TabSize = 4;
        public string ContextType;
        public System.IO.TextWriter Writer;

        public bool ValidateWidgetTypes = true;

        public FlowCompilerState(string contextType) 
        { 
            ContextType = contextType; 
        }

        public void WriteLine(string format) { Writer.WriteLine(new string(' ', Indentation) + format); }
        public void WriteLine(string format, params object[] args) { Writer.WriteLine(string.Format(new string(' ', Indentation) + format, args)); }

        public void Indent() { Indentation += TabSize; }
        public void Deindent() { Indentation = Math.Max(0, Indentation - TabSize); }
    }
}
