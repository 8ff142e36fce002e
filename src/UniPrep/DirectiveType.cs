namespace UniPrep
{
    /// <summary>
    /// The kind of a token. Each directive is written as its lower-case name after the prefix;
    /// Text, DefineBlank and EndOfFile have no word of their own.
    /// </summary>
    public enum DirectiveType
    {
        Text,
        Comment,
        Define,
        DefineBlank,
        Undef,
        If,
        ElseIf,
        Else,
        EndIf,
        Include,
        IncludeRaw,
        Tool,
        EndOfFile,
    }
}
