// The library's files read the string table through LocalizeDictionary without naming its namespace.
global using WPFLocalizeExtension.Engine;
