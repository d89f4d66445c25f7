namespace IPSxCore.com.caldetra.activation
{
    // The completion delegates of the generated activation client's async calls.
    public delegate void GetLockSelectorCompletedEventHandler(object sender, GetLockSelectorCompletedEventArgs e);

    public delegate void GetLicenseCodesCompletedEventHandler(object sender, GetLicenseCodesCompletedEventArgs e);
}
