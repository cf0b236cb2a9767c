/*
 * Selects which registry view the instance lookup reads; it queries both.
 */
namespace BrisaTra {
    
    public enum RegistryHive {

        Wow64,
        Wow6432
    }
}
