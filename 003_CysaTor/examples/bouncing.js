// A ball that bounces inside the canvas. CysaTor calls OnUpdate about 60 times a second and
// OnRender whenever the canvas is drawn; Brushes, Point and Pen are WPF's.
var x = 50, y = 50;
var speedX = 180, speedY = 120; // pixels a second
var radius = 20;
var width = 800, height = 600;

function OnUpdate(timeSinceLastUpdate) {
    var seconds = timeSinceLastUpdate.TotalSeconds;
    x += speedX * seconds;
    y += speedY * seconds;
    if (x < radius || x > width - radius)
        speedX = -speedX;
    if (y < radius || y > height - radius)
        speedY = -speedY;
}

function OnRender(bounds, drawingContext) {
    width = bounds.Width;
    height = bounds.Height;
    drawingContext.DrawRectangle(Brushes.White, null, bounds);
    drawingContext.DrawEllipse(Brushes.OrangeRed, new Pen(Brushes.DarkRed, 2), new Point(x, y), radius, radius);
}
