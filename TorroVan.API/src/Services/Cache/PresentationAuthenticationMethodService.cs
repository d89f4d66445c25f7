/*
 * Implements IAuthenticationMethodService by forwarding every call to the service given to the
 * constructor and keeping no cache, so each Load sees the wrapped service's current data. There is
 * one main configuration, loaded and saved as a whole. There are also per-method configurations
 * addressed by an MCode, and Search returns the codes that Load, Update and Delete accept.
 */
namespace TorroVan.Services.Cache
{
   using System.Collections.Generic;
   using TorroVan.Services;
   using TorroVan.Messages;
   using TorroVan.LowLevel;
   using TorroVan.Services.API;
   using TorroVan.Services.Proprietary;
   using TorroVan.Types;
   using System.Xml.Serialization;
   
   public class PresentationAuthenticationMethodService : IAuthenticationMethodService
   {
      private IAuthenticationMethodService authenticationMethodService;

      public PresentationAuthenticationMethodService(IAuthenticationMethodService authenticationMethodService)
      {
         this.authenticationMethodService = authenticationMethodService;
      }
      
      public TorroVan.Messages.MAuthenticationMethodConfigurationMain LoadMainConfiguration()
      {
         return this.authenticationMethodService.LoadMainConfiguration();
      }
      
      public void SaveMainConfiguration(TorroVan.Messages.MAuthenticationMethodConfigurationMain configuration)
      {
         this.authenticationMethodService.SaveMainConfiguration(configuration);
      }
      
      public IList<TorroVan.Messages.MCode> Search()
      {
         return this.authenticationMethodService.Search();
      }
      
      /// <summary>
      /// Returns a list for a single code; the wrapped service decides how many entries a method
      /// has.
      /// </summary>
      public IList<TorroVan.Messages.MAuthenticationMethodConfigurationBase> Load(TorroVan.Messages.MCode method)
      {
         return this.authenticationMethodService.Load(method);
      }
      
      public void Update(TorroVan.Messages.MCode method, TorroVan.Messages.MAuthenticationMethodConfigurationBase authenticationMethod)
      {
         this.authenticationMethodService.Update(method, authenticationMethod);
      }
      
      public void Delete(TorroVan.Messages.MCode method)
      {
         this.authenticationMethodService.Delete(method);
      }
   }
}
