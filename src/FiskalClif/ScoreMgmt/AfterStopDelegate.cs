/*
 * Parameterless callback type run after a stop.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace FiskalClif.ScoreMgmt
{
    public delegate void AfterStopDelegate();
}
