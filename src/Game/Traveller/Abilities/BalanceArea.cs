/*
 * A mobility area that carries a Cinemachine path to balance along.
 */
using Cinemachine;

public class BalanceArea : MobilityArea
{
	public CinemachinePath balancePath;
}
