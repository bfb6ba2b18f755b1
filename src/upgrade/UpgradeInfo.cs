/*
 * Holds the details of one application update: a numeric version code, a display name, an optional
 * release date, a flag byte, a relative download path and an integer forced-upgrade setting. Each
 * property reads and writes its own backing field with no checks or conversion, so values come
 * back exactly as stored.
 */
using System;

namespace ValriRa.upgrade
{
    public class UpgradeInfo
    {
        /// <summary>
        /// Defaults to 0 until set, so an unset record reads as version 0.
        /// </summary>
        private int versionCode ;
        /// <summary>
        /// 更新的数字标识
        /// </summary>
        public int VersionCode
        {
            get { return this.versionCode; }
            set { this.versionCode = value; }
        }

        private String versionName ;
        /// <summary>
        /// 应用显示版本名称
        /// </summary>
        public String VersionName
        {
            get { return this.versionName; }
            set { this.versionName = value; }
        }

        /// <summary>
        /// Nullable, so the release date stays null until one is assigned.
        /// </summary>
        private DateTime? releaseDate ;
        /// <summary>
        /// 版本发布日期
        /// </summary>
        public DateTime? ReleaseDate
        {
            get { return this.releaseDate; }
            set { this.releaseDate = value; }
        }

        private byte? stableFlag ;
        /// <summary>
        /// 是否为正式版本标志位
        /// </summary>
        private byte? StableFlag
        {
            get { return this.stableFlag; }
            set { this.stableFlag = value; }
        }

        private String appPath ;
        /// <summary>
        /// 应用下载的相对路径
        /// </summary>
        public String AppPath
        {
            get { return this.appPath;}
            set { this.appPath = value;}
        }

        private int muv ;
        /// <summary>
        /// 是否强制升级
        /// </summary>
        public int Muv
        {
            get { return this.muv;}
            set { this.muv = value;}
        }
    }
}
