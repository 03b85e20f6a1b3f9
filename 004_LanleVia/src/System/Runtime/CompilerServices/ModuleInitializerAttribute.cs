namespace System.Runtime.CompilerServices
{
  /// <summary>
  /// Marks the method the module initializer calls (the attribute .NET Framework 4.8 lacks).
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, Inherited = false)]
  internal sealed class ModuleInitializerAttribute : Attribute
  {
  }
}
