/*
 * Defines the enumerations used across Apollo, covering access and open modes, commit and error
 * levels, date formats, and field, file, table and index kinds. The error-code enumeration has no
 * access modifier, so it is internal to the assembly.
 */
namespace Apollo {
    public enum ApolloAccessMethod { Local, Server }
    public enum ApolloCommitLevel { Full, Normal, None }
    public enum ApolloDateFormat { American, Ansi, British, French, German, Italian, Spanish, WinDefault }

    // https://learn.microsoft.com/en-us/previous-versions/ef721kea(v=vs.80)?redirectedfrom=MSDN
    // https://learn.microsoft.com/en-us/sql/adp/ado-data-types?view=sql-server-ver16
    public enum ApolloDBType { Character = 'C', Numeric = 'N', Date = 'D', Float = 'F', Boolean = 'L', Memo = 'M', Blob = 'B', Integer = 'I', General = 'G' }

    enum ApolloErrorCodes { TableNotOpened = 0, ConnectionDataSourceIsEmpty = 1, ConnectionCannotBeChanged = 2, ConnectionInvalid = 3 }
    public enum ApolloErrorLevel { None, Fatal, Standard }
    public enum ApolloEvalResult { Character = 1, Numeric = 2, Boolean = 3, DateString = 4 }
    /// <summary>
    /// Later members count on from CommaDelimited, so SDFFile is 0x16, TabDelimited 0x17 and
    /// SpaceDelimited 0x18.
    /// </summary>
    public enum ApolloFileType { Ntx = 0x1, Fox = 0x2, Nsx = 0x3, Nsx_Dbt = 0x4, CommaDelimited = 0x15, SDFFile, TabDelimited, SpaceDelimited, OemNtx = 0x1F, OemFox = 0x20, OemNsx = 0x21 }
    public enum ApolloIndexOptions { None = 0, Unique = 0x1, Empty = 0x2}
    public enum ApolloIndexType { Standard = 0x1, StandardUnique = 0x2, Conditional = 0x3, ConditionalUnique = 0x4 }
    public enum ApolloOptimizeResult { None, Part, Full }
    public enum ApolloOpenMode { ReadWrite, ReadOnly, Exclusive }
    /// <summary>
    /// None is 0, and the other members repeat the first four ApolloFileType values.
    /// </summary>
    public enum ApolloTableType {  None, Ntx = 0x1, Fox = 0x2, Nsx = 0x3, Nsx_Dbt = 0x4 }

    public enum ApolloRuleType { Alphabetical, Spelling, Expanding, Machine }
    /// <summary>
    /// Numbering starts at 1, so a default-initialized value of 0 matches no member.
    /// </summary>
    public enum RYOOperations { New = 1, And = 2, Or = 3, Xor = 4, AndNot = 5, OrNot = 6, XorNot = 7 }
}
