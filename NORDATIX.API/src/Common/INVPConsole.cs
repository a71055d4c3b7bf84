/*
 * Two output calls taking any object; implementations decide how Write and Error appear.
 */
namespace NORDATIX.API.Common;

public interface INVPConsole
{
    void Write(object data);
    void Error(object data);
}
