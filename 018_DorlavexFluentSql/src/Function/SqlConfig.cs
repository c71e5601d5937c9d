/*
 * Static factory of parameterless functions. Each method returns a newly constructed,
 * argument-free instance of its matching function class, so every call yields a separate object.
 */
namespace Dorlavex.FluentSql.Function
{
    /// <summary>
    /// The class keeps no fields. Each call depends only on the constructor it invokes, so the
    /// methods can be called in any order.
    /// </summary>
    public static class SqlConfig
    {
        public static DateFirstFunction DateFirst() => new DateFirstFunction();
        public static DBTSFunction DBTS() => new DBTSFunction();
        public static LangIdFunction LangId() => new LangIdFunction();
        public static LanguageFunction Language() => new LanguageFunction();
        public static LockTimeoutFunction LockTimeout() => new LockTimeoutFunction();
        public static MaxConnectionsFunction MaxConnections() => new MaxConnectionsFunction();
        public static MaxPrecisionFunction MaxPrecision() => new MaxPrecisionFunction();
        public static NestLevelFunction NestLevel() => new NestLevelFunction();
        public static OptionsFunction Options() => new OptionsFunction();
        public static RemServerFunction RemServer() => new RemServerFunction();
        public static ServerNameFunction ServerName() => new ServerNameFunction();
        public static ServiceNameFunction ServiceName() => new ServiceNameFunction();
        public static SpidFunction Spid() => new SpidFunction();
        public static TextSizeFunction TextSize() => new TextSizeFunction();
        public static VersionFunction Version() => new VersionFunction();
    }
}
