/*
 * Registers EncryptionBL as one shared IEncryptionBL instance per container and returns the
 * collection so further registrations can be chained.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Solrivel.Encryption.Service
{
    
    public static class EncryptionService
    {
        public static IServiceCollection AddEncryptionService(this IServiceCollection services)
        {
            services.AddSingleton<IEncryptionBL, EncryptionBL>();
            return services;
        }
    }
}
