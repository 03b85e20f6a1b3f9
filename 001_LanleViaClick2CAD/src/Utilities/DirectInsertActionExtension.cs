/*
 * Lookups over a direct-insert action's artifact array by file type: the first matching artifact,
 * all matching artifacts, or a file name resolved through the application data service.
 */
using System.Collections.Generic;
using System.Linq;
using LanleVia.SharedTypes;
using LanleVia.SharedTypes.Annotations;
using LanleVia.Click2CAD.Model;

namespace LanleVia.Click2CAD.Utilities
{
	public static class DirectInsertActionExtension
	{
		[CanBeNull]
		public static string GetFileNameForType(this DirectInsertAction action, IApplicationDataService applicationDataService, ArtifactType type)
		{
			// The position of the first artifact with the requested type is passed to the data
			// service, which resolves the name by index rather than by artifact.
			int artifactIndex = System.Array.FindIndex(action.Artifacts, t => t.FileType == type);
			return action
				.Artifacts
				.Where(artifact => artifact.FileType == type)
				.Select(artifact => applicationDataService.GetArtifactFileName(action, artifactIndex))
				.FirstOrDefault();
		}

		public static Artifact GetArtifactByType(this DirectInsertAction request, ArtifactType type)
		{
			// Returns null when no artifact matches.
			return request.Artifacts.Where(artifact => artifact.FileType == type).FirstOrDefault();
		}

		public static System.Collections.Generic.IEnumerable<Artifact> GetArtifactsByType(this DirectInsertAction request, ArtifactType type)
		{
			return request.Artifacts.Where(artifact => artifact.FileType == type);
		}

	}
}
