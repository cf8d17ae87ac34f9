/*
 * Declares two persistence options as an enum, with Cache as the default zero value.
 */
using System.Web;

namespace Oblelor.Components {
    public enum PersistenceType {
        Cache, Session
    };
}
