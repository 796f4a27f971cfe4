/*
 * Shows a list of cameras on a screen whose header button closes it. Init copies the list that
 * RouteCamerasViewModel.CheckRoutes leaves in the static IncidentManager.CamerasResultTemp, so
 * that value must be set before navigating here.
 */
using Common;
using MvvmCross.Core.ViewModels;
using System;
using System.Text;
using Vernacular;

namespace VelvoVia.ViewModel
{
    public class CamerasResultViewModel : BaseViewModel
    {
        public SmartCollection<TrafficIncident> Cameras { get; private set; } = new SmartCollection<TrafficIncident>();

        public CamerasResultViewModel()
        {
            HeaderText = Catalog.GetString("Cameras", null).ToUpper();
            HeaderIcon = CommonStyleGuide.HeaderIconBack;
            HeaderCommand = new MvxCommand(() => Close(this));
        }

        public void Init(ViewNavigationParams param)
        {
            Cameras.Reset(IncidentManager.CamerasResultTemp);
        }
    }
}
