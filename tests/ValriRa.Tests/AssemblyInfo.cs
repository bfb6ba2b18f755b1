using Xunit;

// Several test classes seed the same static caches (ParamCacheUtils, TenantInfoCache): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
