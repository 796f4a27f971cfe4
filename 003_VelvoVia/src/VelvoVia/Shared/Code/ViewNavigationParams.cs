/*
 * Carries options for navigating to a view. Properties keep their type defaults (RouteId 0, an
 * empty Guid), and the constructor sets DoNotAddToBackStack to false explicitly.
 */
using VelvoVia.Api;
using System;

namespace VelvoVia
{
    public class ViewNavigationParams
    {

        public int RouteId { get; set; }

        public string IncidentId { get; set; }

        public bool DoNotAddToBackStack { get; set; }

        public bool ShowDetails { get; set; }

        public Guid SuccessMessageId { get; set; }

        public ViewNavigationParams()
        {
            DoNotAddToBackStack = false;
        }
    }
}
