/*
 * Its IEnumerable base lets foreach run over a Games object, and `new Games()` creates GamesClass.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace VPinMameTypeLib;

[CoClass(typeof(GamesClass))]
[Guid("B31AD191-C0C5-4E44-AF24-BD0459EDA52F")]
[DefaultMember("GetEnumerator")]
public interface Games : IGames, System.Collections.IEnumerable
{
}
