/*
 * Picks Y-axis bounds and a step for the history charts: the lower bound is the minimum cut to a
 * multiple of ten, and the upper bound is the first step multiple past the maximum.
 */
namespace IXVIRO.Common.Charts
{
  // adjust interval in case the differences are relatively small
  public partial class Charts
  {
    private static void GetValues(float minY,float maxY,out float interval,out float min,out float max)
    {
      min=(int)(minY/10)*10;

      if(min+50>=maxY)
      {
        interval=5;
      }
      else
      {
        int count=1;
        while(true)
        {
          if(min+count*10*10>=maxY) break;
          ++count;
        }

        interval=10*count;
      }

      // E.g. minY 1234, maxY 1410 gives min 1230 and count 2, so interval 20, cnt 180/20+1=10 and
      // max 1430.
      int cnt=(int)(maxY-min)/(int)interval+1;
      max=min+cnt*interval;
    }

    public static void GetValues(int minY,int maxY,out int interval,out int min,out int max)
    {
      min=(minY/10)*10;

      if(min+10>maxY)
      {
        interval=1;
      }
      else if(min+50>maxY)
      {
        interval=5;
      }
      else
      {
        int count=1;
        while(true)
        {
          if(min+count*10*10>=maxY) break;
          ++count;
        }

        interval=10*count;
      }

      int cnt=(maxY-min)/interval+1;
      max=min+cnt*interval;
    }
  }
}
