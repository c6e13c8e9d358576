/*
 * Lists every project as a resource carrying its identifiers, name, description, terminal code and
 * its current activity tree.
 */
using System.Collections.Generic;
using LanvoTo.Bocif;
using LanvoTo.Component;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public static class CurrentProjectsWithActivitiesHelper
    {
        public static List<Project> CurrentProjectsWithActivities(int organizationalUnitId)
        {
            var projects = new List<Project>();

            // Load is called without a filter, so all projects are returned. Activities are
            // fetched with a separate call per project, using the project's internal id.
            foreach (var project in QueryContext.Entities.Project.Load())
            {
                Project resource = new Project
                               {
                                   Id = project.Id.ToIdentifierArray(),
                                   Name = project.Name,
                                   Description = project.Description,
                                   TerminalCode = project.TerminalCode,
                                   RootActivity = ActivityEntityHandler.CurrentActivities(project.Id.Value)
                               };

                projects.Add(resource);
            }

            return projects;
        }
    }
}
