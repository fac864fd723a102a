/*
 * Provides a shared trace source named after the executing assembly.
 */
using Dorrinex.Diagnostics;
using System.Reflection;

namespace Dorrinex.App.DravaZo.Steuern.EGF
{
   internal static class Static
   {
      internal static TraceSource Trace = new TraceSource(Assembly.GetExecutingAssembly().GetName().Name);
   }
}
