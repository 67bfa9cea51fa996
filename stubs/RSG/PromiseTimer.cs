// Stand-in for RSG's PromiseTimer (C-Sharp-Promise): keeps the time it has been updated with.
namespace RSG
{
    public class PromiseTimer
    {
        float _curTime;
        public void Update(float deltaTime) => _curTime += deltaTime;
    }
}
