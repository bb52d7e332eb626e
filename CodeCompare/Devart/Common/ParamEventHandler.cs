/*
 * Signature of handlers whose event data carries one typed parameter.
 */
namespace Devart.Common
{
	public delegate void ParamEventHandler<T>(object sender, ParamEventArgs<T> e);
}
