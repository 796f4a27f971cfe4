/*
 * Builds a static map from view model type to fragment type for the side menu, taking the view
 * model from the first generic argument of each fragment's base class.
 */
using System;
using System.Collections.Generic;

namespace VelvoVia.Droid
{
    [AttributeUsage(AttributeTargets.Class)]
    public class FragmentInDroidMenu : Attribute { }

    public class SideMenuDroid
    {
        public static Dictionary<Type, Type> ViewModelTypeToFragment = new Dictionary<Type, Type>();

        public static void RegisterSideMenu(IEnumerable<Type> typesForSideMenu)
        {
            foreach (var fragmentType in typesForSideMenu)
            {
                // For RouteListFragment : BaseFragment<RouteListViewModel> this adds
                // RouteListViewModel → RouteListFragment. A repeated view model makes Add throw,
                // and a non-generic base class makes the index throw.
                ViewModelTypeToFragment.Add(fragmentType.BaseType.GenericTypeArguments[0], fragmentType);
            }
        }
    }
}
