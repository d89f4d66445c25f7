/*
 * Installs, starts and removes Windows services through P/Invoke calls into the Service Control
 * Manager API in advapi32. Install opens the manager, reuses an existing service or creates one,
 * then starts it; UnInstall stops the service and deletes it. Both methods close the handles they
 * opened in finally blocks. They log a nonzero last-error code as a warning instead of throwing,
 * and report success only through the returned bool.
 */
using System;
using System.Runtime.InteropServices;

public static class ServiceInstaller
{
    const int STANDARD_RIGHTS_REQUIRED = 0xF0000;
    const int SERVICE_QUERY_CONFIG = 0x00001;
    const int SERVICE_CHANGE_CONFIG = 0x00002;
    const int SERVICE_QUERY_STATUS = 0x00004;
    const int SERVICE_ENUMERATE_DEPENDENTS = 0x00008;
    const int SERVICE_START = 0x00010;
    const int SERVICE_STOP = 0x00020;
    const int SERVICE_PAUSE_CONTINUE = 0x00040;
    const int SERVICE_INTERROGATE = 0x00080;
    const int SERVICE_USER_DEFINED_CONTROL = 0x00100;
    /// <summary>
    /// Union of the standard required rights and all specific service rights, passed as the desired
    /// access when a service is created.
    /// </summary>
    const int SERVICE_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | SERVICE_QUERY_CONFIG | 
                                    SERVICE_CHANGE_CONFIG | SERVICE_QUERY_STATUS | 
                                    SERVICE_ENUMERATE_DEPENDENTS | SERVICE_START | 
                                    SERVICE_STOP | SERVICE_PAUSE_CONTINUE | 
                                    SERVICE_INTERROGATE | SERVICE_USER_DEFINED_CONTROL);

    const int SERVICE_CONTROL_STOP = 0x00000001;
    const int SERVICE_CONTROL_PAUSE = 0x00000002;
    const int SERVICE_CONTROL_CONTINUE = 0x00000003;

    const int ERROR_ACCESS_DENIED = 5;
    const int ERROR_INVALID_PARAMETER = 87;
    const int ERROR_SERVICE_DOES_NOT_EXIST = 1060;
    const int ERROR_SERVICE_CANNOT_ACCEPT_CTRL = 1061;
    const int ERROR_SERVICE_NOT_ACTIVE = 1062;
    const int ERROR_SERVICE_LOGON_FAILED = 1069;
    const int ERROR_SERVICE_MARKED_FOR_DELETE = 1072;
    const int ERROR_SERVICE_EXISTS = 1073;

    [DllImport("advapi32.dll")]
    private static extern void CloseServiceHandle(IntPtr handle);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern IntPtr OpenSCManager(string lpMachineName, string lpSCDB, int scParameter);

    [DllImport("Advapi32.dll", SetLastError = true)]
    private static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName, string lpDisplayName,
    int dwDesiredAccess, int dwServiceType, int dwStartType, int dwErrorControl, string lpPathName,
    string lpLoadOrderGroup, int lpdwTagId, string lpDependencies, string lpServiceStartName,
    string lpPassword);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern IntPtr OpenService(IntPtr manager, string lpSvcName, int dwNumServiceArgs);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern int DeleteService(IntPtr service);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern int StartService(IntPtr service, int dwNumServiceArgs, string lpServiceArgVectors);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern int ControlService(IntPtr service, int dwControl, IntPtr status);

    [DllImport("kernel32.dll")]
    private static extern int GetLastError();

    /// <summary>
    /// Returns true only when StartService succeeds, so a service that is created but then fails to
    /// start still yields false. If the manager cannot be opened, nothing is logged and false is
    /// returned.
    /// </summary>
    public static bool Install(string path, string name, string dispName, string login = null, string password = null)
    {
        bool ret = false;
        int error = 0;
        IntPtr manager = OpenSCManager(null, null, 2);
        if (manager != IntPtr.Zero)
        {
            IntPtr service = IntPtr.Zero;
            try
            {
                // An existing service is opened and started as it stands; its path, display name
                // and account are not updated.
                service = OpenService(manager, name, SERVICE_START);
                if (service == IntPtr.Zero)
                    service = CreateService(manager, name, dispName, SERVICE_ALL_ACCESS, SERVICE_START, 3, 1, path, null, 0, null, login, password);
                	// This check is not nested under the previous if, so it starts the service
                	// whether it was opened or just created.
                	if (service != IntPtr.Zero)
                    ret = StartService(service, 0, null) != 0;
				// The last-error code is read after the start attempt whether or not it failed,
				// and is logged only after the handles are closed.
				error = GetLastError();
            }
            finally
            {
                if (service != IntPtr.Zero)
                    CloseServiceHandle(service);
                CloseServiceHandle(manager);
            }
        }
        if(error!=0)
           IPSxCore.Log.TraceWarning("Error code "+error.ToString());
        return ret;
    }

    /// <summary>
    /// Returns true only if DeleteService succeeds; when the service cannot be opened, the call
    /// only records and logs the error code.
    /// </summary>
    public static bool UnInstall(string name)
    {
        bool ret = false;

        int error = 0;

        int SC_MANAGER_CONNECT = unchecked((int)0x40000000);

        IntPtr manager = OpenSCManager(null, null, SC_MANAGER_CONNECT);
        if (manager != IntPtr.Zero)
        {
            IntPtr service = IntPtr.Zero;
            IntPtr status = IntPtr.Zero;
            try
            {
                service = OpenService(manager, name, 0x10000 | SERVICE_STOP);
                if (service != IntPtr.Zero)
                {
                    bool disabledError = false;

                    // The status buffer is unmanaged memory whose first int is set to its size
                    // before ControlService fills it; it is freed in the finally block.
                    int size = 28;
                    status = Marshal.AllocCoTaskMem(size);
                    Marshal.WriteInt32(status, size);
                    if (ControlService(service, SERVICE_CONTROL_STOP, status) == 0)
                    {
                        error = GetLastError();
                        // A service that is already stopped still gets deleted; any other stop
                        // failure skips deletion and keeps its error code for logging.
                        if (!(error == ERROR_SERVICE_NOT_ACTIVE))
                            disabledError = true;
                    }
                    if (!disabledError)
                    {
                        ret = DeleteService(service) != 0;
                        error = GetLastError();
                    }
                }
                else
                    error = GetLastError();
            }
            finally
            {
                 // Cleanup runs in reverse order of acquisition: the buffer, then the service
                 // handle, then the manager.
                 if (status != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(status);
                if (service != IntPtr.Zero)
                    CloseServiceHandle(service);
                CloseServiceHandle(manager);
            }
        }
        if (error != 0)
            IPSxCore.Log.TraceWarning("Error code " + error.ToString());
        return ret;
    }
}
