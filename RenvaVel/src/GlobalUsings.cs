// The library's files read the string table through Babl without naming its namespace.
global using WPFLocalizeExtension.Engine;
