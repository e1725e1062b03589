namespace Nordemex.Build
{
    static class AssemblyInfo {
      public const string Company = "Northwind Labs Ltd.";
      public const string Product = "DreamReport® Reporting System";
      public const string Copyright = "Copyright © Northwind Labs Ltd. All rights reserved.";
    }
}
