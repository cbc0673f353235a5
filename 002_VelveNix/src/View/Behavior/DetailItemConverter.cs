/*
 * Decides whether a label row on an album detail view is shown. Convert receives the label text
 * and removes one trailing full-width colon. It then picks a category and returns Visible only
 * when the label is in that category's whitelist. The category comes first from App's shell-tile
 * launch fields, then from App's hub launch fields, and otherwise from the CategoryId of
 * SmallCurrentAlbum on the AlbumViewModel held in application resources. The constructor builds
 * the whitelists, and Convert only reads them. A null value, an unmatched category or any
 * exception gives Collapsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using VelveNix.ViewModel;
using System.Windows;

namespace VelveNix.View.Behavior
{
    /// <summary>
    /// The result for a given label is not fixed per instance: it changes with App's static launch
    /// fields and with the current album in the view model, so the same binding can resolve
    /// differently from one page load to the next.
    /// </summary>
    public class DetailItemConverter : IValueConverter
    {
        /// <summary>
        /// One whitelist of label texts per category, filled once in the constructor and never
        /// modified afterwards. Adding a label here makes that row visible for the matching
        /// category. Labels must stay unique within a list: SingleOrDefault throws on two matches,
        /// and the catch below would then return Collapsed.
        /// </summary>
        private List<string> _yuleNames;
        private List<string> _dianshijuNames;
        private List<string> _dongmanNames;
        private List<string> _dianyingNames;
        private List<string> _jilupianNames;
        private List<string> _lvyouNames;
        private List<string> _zongyiNames;
        private List<string> _yingyueNames;
        private List<string> _qiyichupingNames;
        private List<string> _gongkaikeNames;
        private List<string> _pianhuaNames;
        private List<string> _shishangNames;
        private List<string> _shishangzongyiNames;

        /// <summary>
        /// Checks three category sources in a fixed order, and the first source that applies
        /// decides the result without falling through to the next. The targetType, parameter and
        /// culture arguments are ignored, and the return value is always a Visibility value, never
        /// null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null binding value skips everything and reaches the final Collapsed.
            if (value != null)
            {
                // The catch turns any failure into Collapsed. This covers a missing view model or
                // album when their members are read, and a duplicate whitelist entry making
                // SingleOrDefault throw.
                try
                {
                    // The `as` cast yields null when the resource is missing or of another type.
                    // The variable is first dereferenced only in the album branch, so both launch
                    // branches still work without it.
                    AlbumViewModel detailViewModel = App.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
                    // An empty label skips every check and ends at the final Collapsed.
                    if (!string.IsNullOrEmpty(value.ToString()))
                    {
                        string tempString = value.ToString();
                        // Only a single trailing full-width colon is stripped; an ASCII colon is
                        // kept and then matches no entry. Example: "集数：" becomes "集数", and a lone
                        // "：" becomes "", which matches nothing and is collapsed.
                        if (value.ToString().EndsWith("："))
                        {
                            tempString = value.ToString().Remove(value.ToString().Length - 1, 1);
                        }
                        //快速启动磁贴导航过去的特殊处理
                        if (App.isFromShellTile && App.cateIdFromShellTile != "")
                        {
                            // This branch takes precedence over the hub branch when both flags are
                            // set. Only categories "2" and "4" are handled here; every other id
                            // returns Collapsed.
                            switch (App.cateIdFromShellTile)
                            {
                                case "2":
                                    // SingleOrDefault returns null when the label is absent, so a
                                    // row is visible only when exactly one matching, non-empty
                                    // entry exists. Example: "主演" under "2" is found and shown,
                                    // while "导演" is not in that list and is hidden.
                                    if (_dianshijuNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_dianshijuNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "4":
                                    // Here 集数 is hidden unconditionally, whereas the album branch
                                    // below hides it only when EpisodeCount is 1.
                                    if (tempString == "集数")
                                    {
                                        return Visibility.Collapsed;
                                    }
                                    if (_dongmanNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_dongmanNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                default:
                                    return Visibility.Collapsed;
                            }
                        }
                        //HUB跳转过去的特殊处理
                        if (App._newHistoryItemLaunch && App.cateIdFromNewHub != "")
                        {
                            // Category ids arrive as strings here but as integers in the album
                            // branch. Ids without a case, such as "8" or "12", fall to default and
                            // hide every label.
                            switch (App.cateIdFromNewHub)
                            {
                                case "1":
                                    if (_dianyingNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_dianyingNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "2":
                                    if (_dianshijuNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_dianshijuNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "3":
                                    // Without album data on this path, the episode-count row is
                                    // always dropped for this category even though its whitelist
                                    // contains 集数.
                                    if (tempString == "集数")
                                    {
                                        return Visibility.Collapsed;
                                    }
                                    if (_jilupianNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_jilupianNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "4":
                                    if (tempString == "集数")
                                    {
                                        return Visibility.Collapsed;
                                    }
                                    if (_dongmanNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_dongmanNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "5":
                                    if (_yingyueNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_yingyueNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "6":
                                    // Both guest and host rows are hidden outright here. The album
                                    // branch instead hides each one only when MainActors or
                                    // Director is empty.
                                    if (tempString == "嘉宾" || tempString == "主持")
                                    {
                                        return Visibility.Collapsed;
                                    }
                                    if (_zongyiNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_zongyiNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "7":
                                    // The star row is always hidden on the hub path for this
                                    // category, which leaves four of its five whitelist entries
                                    // able to show.
                                    if (tempString == "明星")
                                    {
                                        return Visibility.Collapsed;
                                    }
                                    if (_yuleNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_yuleNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "9":
                                    if (tempString == "集数")
                                    {
                                        return Visibility.Collapsed;
                                    }
                                    if (_lvyouNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_lvyouNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "10":
                                    if (_pianhuaNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_pianhuaNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "11":
                                    if (_gongkaikeNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_gongkaikeNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "13":
                                    if (_shishangNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_shishangNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case "14":
                                    if (_shishangzongyiNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_shishangzongyiNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                default:
                                    return Visibility.Collapsed;
                            }
                        }
                        // If the view model cast gave null, reading SmallCurrentAlbum throws and
                        // the catch returns Collapsed. If SmallCurrentAlbum itself is null, the
                        // switch is skipped and the final Collapsed applies.
                        if (detailViewModel.SmallCurrentAlbum != null)
                        {
                            // CategoryId is compared as an integer. The case set matches the hub
                            // branch, with categories 8 and 12 again falling to default.
                            switch (detailViewModel.SmallCurrentAlbum.CategoryId)
                            {
                                case 1:
                                    if (_dianyingNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_dianyingNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case 2:
                                    if (_dianshijuNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_dianshijuNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case 3:
                                    // Example: with EpisodeCount 1, "集数" is collapsed here. With
                                    // EpisodeCount 12, it passes this check, is found in the
                                    // whitelist and is shown. Every other label skips the check.
                                    if (detailViewModel.SmallCurrentAlbum.EpisodeCount == 1)
                                    {
                                        if (tempString == "集数")
                                        {
                                            return Visibility.Collapsed;
                                        }
                                    }
                                    if (_jilupianNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_jilupianNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case 4:
                                    if (detailViewModel.SmallCurrentAlbum.EpisodeCount == 1)
                                    {
                                        if (tempString == "集数")
                                        {
                                            return Visibility.Collapsed;
                                        }
                                    }
                                    if (_dongmanNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_dongmanNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case 5:
                                    if (_yingyueNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_yingyueNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case 6:
                                    // These checks read CurrentAlbum, not SmallCurrentAlbum; if
                                    // CurrentAlbum is null, the exception is caught and every
                                    // label for this category is hidden. Only an exactly empty
                                    // MainActors hides the row, so a null MainActors leaves the
                                    // guest row visible.
                                    if (detailViewModel.CurrentAlbum.MainActors == "")
                                    {
                                        if (tempString == "嘉宾")
                                        {
                                            return Visibility.Collapsed;
                                        }
                                    }
                                    // Same rule for the host row, driven by Director. Example:
                                    // Director "" with label "主持" gives Collapsed, while any
                                    // non-empty Director lets it reach the whitelist and show.
                                    if (detailViewModel.CurrentAlbum.Director == "")
                                    {
                                        if (tempString == "主持")
                                        {
                                            return Visibility.Collapsed;
                                        }
                                    }
                                    if (_zongyiNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_zongyiNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case 7:
                                    // The star row is dropped only when MainActors on CurrentAlbum
                                    // is empty. Any other label in this category skips the check
                                    // and goes straight to the whitelist lookup.
                                    if (tempString == "明星")
                                    {
                                        if (detailViewModel.CurrentAlbum.MainActors == "")
                                        {
                                            return Visibility.Collapsed;
                                        }
                                    }
                                    if (_yuleNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_yuleNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case 9:
                                    // Same single-episode rule as categories 3 and 4. A
                                    // multi-episode album keeps the 集数 row.
                                    if (detailViewModel.SmallCurrentAlbum.EpisodeCount == 1)
                                    {
                                        if (tempString == "集数")
                                        {
                                            return Visibility.Collapsed;
                                        }
                                    }
                                    if (_lvyouNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_lvyouNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case 10:
                                    if (_pianhuaNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_pianhuaNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case 11:
                                    // Unlike categories 3, 4 and 9, this category has no
                                    // EpisodeCount check, so 集数 is shown whenever it is in the
                                    // whitelist, regardless of episode count.
                                    if (_gongkaikeNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_gongkaikeNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case 13:
                                    if (_shishangNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_shishangNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                case 14:
                                    if (_shishangzongyiNames.Where(item => item == tempString).SingleOrDefault() != null)
                                    {
                                        if (_shishangzongyiNames.Where(item => item == tempString).SingleOrDefault() != "")
                                        {
                                            return Visibility.Visible;
                                        }
                                    }
                                    return Visibility.Collapsed;
                                default:
                                    // Categories without a whitelist, including 8 and 12, show no
                                    // rows at all.
                                    return Visibility.Collapsed;
                            }
                        }
                    }
                }
                catch
                {
                    // Every error path ends here, so a misconfigured resource or album hides the
                    // row instead of breaking the binding.
                    return Visibility.Collapsed;
                }
            }
            // Reached for a null value, an empty label, or a null SmallCurrentAlbum when neither
            // launch flag applies.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// No reverse mapping exists. Returning UnsetValue tells the binding engine to leave the
        /// source untouched, so a binding using this converter is effectively one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue is returned rather than null, so a two-way binding writes nothing back to
            // the source.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Builds every whitelist up front so Convert can look labels up without allocating. Order
        /// within a list has no effect, because lookups test equality only. Entries are compared
        /// with ordinal, case-sensitive string equality against the label after colon stripping.
        /// The lists must therefore use exactly the label text the view binds, without the trailing
        /// colon.
        /// </summary>
        public DetailItemConverter()
        {
            _yuleNames = new List<string>();
            _yuleNames.Add("更新");
            _yuleNames.Add("时长");
            _yuleNames.Add("分类");
            _yuleNames.Add("明星");
            _yuleNames.Add("简介");

            // The list used for category 2 on every path. Because no branch filters 集数 for this
            // category, that row is shown whenever the label arrives.
            _dianshijuNames = new List<string>();
            _dianshijuNames.Add("年份");
            _dianshijuNames.Add("分类");
            _dianshijuNames.Add("主演");
            _dianshijuNames.Add("集数");
            _dianshijuNames.Add("制片人");
            _dianshijuNames.Add("出品人");
            _dianshijuNames.Add("影片简介");
            _dianshijuNames.Add("评分");

            // The list used for category 4. Its 集数 entry can still be hidden by the launch or
            // episode-count rules in Convert before this lookup happens.
            _dongmanNames = new List<string>();
            _dongmanNames.Add("年份");
            _dongmanNames.Add("分类");
            _dongmanNames.Add("主角");
            _dongmanNames.Add("集数");
            _dongmanNames.Add("制片人");
            _dongmanNames.Add("影片简介");
            _dongmanNames.Add("评分");

            _dianyingNames = new List<string>();
            _dianyingNames.Add("年份");
            _dianyingNames.Add("时长");
            _dianyingNames.Add("分类");
            _dianyingNames.Add("主演");
            _dianyingNames.Add("导演");
            _dianyingNames.Add("制片人");
            _dianyingNames.Add("出品人");
            _dianyingNames.Add("影片简介");
            _dianyingNames.Add("评分");

            _jilupianNames = new List<string>();
            _jilupianNames.Add("分类");
            _jilupianNames.Add("来源");
            _jilupianNames.Add("集数");
            _jilupianNames.Add("简介");

            _lvyouNames = new List<string>();
            _lvyouNames.Add("分类");
            _lvyouNames.Add("集数");
            _lvyouNames.Add("简介");

            // Its 嘉宾 and 主持 entries only take effect on the album path when MainActors or Director
            // is non-empty, and never on the hub path.
            _zongyiNames = new List<string>();
            _zongyiNames.Add("期数");
            _zongyiNames.Add("时长");
            _zongyiNames.Add("嘉宾");
            _zongyiNames.Add("主持");
            _zongyiNames.Add("出品方");
            _zongyiNames.Add("本期简介");

            _yingyueNames = new List<string>();
            _yingyueNames.Add("发行");
            _yingyueNames.Add("分类");
            _yingyueNames.Add("时长");
            _yingyueNames.Add("影片简介");

            _qiyichupingNames = new List<string>();
            _qiyichupingNames.Add("更新");

            _gongkaikeNames = new List<string>();
            _gongkaikeNames.Add("分类");
            _gongkaikeNames.Add("来源");
            _gongkaikeNames.Add("集数");
            _gongkaikeNames.Add("简介");

            _pianhuaNames = new List<string>();
            _pianhuaNames.Add("上映");
            _pianhuaNames.Add("时长");
            _pianhuaNames.Add("分类");
            _pianhuaNames.Add("主演");
            _pianhuaNames.Add("导演");
            _pianhuaNames.Add("影片简介");

            // Categories 13 and 14 have identical whitelists, but each has its own list, so one
            // can change without affecting the other.
            _shishangNames = new List<string>();
            _shishangNames.Add("分类");
            _shishangNames.Add("简介");

            _shishangzongyiNames = new List<string>();
            _shishangzongyiNames.Add("分类");
            _shishangzongyiNames.Add("简介");
        }
    }
}
