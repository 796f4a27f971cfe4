/*
 * Platform contract registering view model types as side menu items and setting the side menu
 * type.
 */
using System;

namespace VelvoVia
{
    public interface IPresentationModeController
    {
        void RegisterAsSideMenuItem(Type viewModelType);

        void SetSideMenuType(Type sidemenuVM);
    }
}
