using System;
using System.Linq;
using Microsoft.Phone.Scheduler;
using PhoneStandIn;
using VelveNix.ViewModel;
using Xunit;

namespace VelveNix.Tests
{
    public class HomeTests : AppTest
    {
        [Fact]
        public void Home_page_loads_focus_categories_rankings_and_schedules_the_agent()
        {
            StartAtHome();
            var vm = Resource<MainPageViewModel>("MainPageViewModelDataSource");
            Assert.True(Until(() => vm.EasyRanks != null && vm.EasyRanks.Count > 0));
            Assert.True(Until(() => ScheduledActionService.Find("DORDATORAgent") != null));
            Assert.NotNull(vm.Focus);
            Assert.Contains(vm.IndexCategories, c => c.Name == "电视剧");
            Assert.Equal("2.1", VelveNix.App.LatestVersion);
            Assert.Null(Emulator.Terminated);
        }
    }
}
